/*
 * Registers the BuzonTributario module with the host eBook framework. It supplies the module's
 * name and book structures. ExecuteAssemblyBookStructure opens connections and transactions and
 * runs the base verification. It then seeds dashboards, subsets, menu entries, ribbon entries,
 * default data and column changes before committing. The menu and ribbon steps skip their work
 * when entries for the program already exist, and the initial task list is saved only when it is
 * new or gains an item, so repeated runs add nothing new there. A failure in that sequence goes
 * through a rollback on the connection object and is rethrown with the method name as a prefix. A
 * run also writes a per-user registry value and a parameters XML file in the current directory,
 * and the SQL rollback does not undo either of them.
 */
using HtmlAgilityPack;
using Microsoft.Win32;

using LORVAVEX.MINETRA.CoreFoundation.Estuder.BusinessLayer;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Reflection;
using System.Data;
using LORVAVEX.MINETRA.CoreFoundation.Estuder.EntityObjects;
using LORVAVEX.MINETRA.CoreFoundation.eBOOK.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.DefaultBooks;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.InternalBooks;
using LORVAVEX.MINETRA.CoreFoundation.eBook.DataAccess;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.InternalBooks;
using LORVAVEX.EVRERA;
using LORVAVEX.EVRERA.BusinessLayer;
using LORVAVEX.EVRERA.Clases;
using LORVAVEX.EVRERA.DataAccess;
using BuzonTributarioCore.Properties;
using System.IO;

namespace BuzonTributarioCore.BusinessLayer
{
    /// <summary>
    /// Overrides of CLS_AssemblyStructure describe the module, and ExecuteAssemblyBookStructure is
    /// the entry point for all setup work done here.
    /// </summary>
    public class ChkBuzonTributario : LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.CLS_AssemblyStructure
    {
        /// <summary>
        /// Key passed to every GetBookStructure call and used in the ribbon's existence check. It
        /// is separate from Resources.ProgramName, which names the menu, the ribbon entries and the
        /// registry value.
        /// </summary>
        public const string AssemblyName = "BuzonTributario";

        private const string _assemblyDescription = "Modulo de Mensajes del Buzon Tributario.";

        /// <summary>
        /// Used as the description of the default item in the initial task list, and compared by
        /// exact text when checking whether that item is already present.
        /// </summary>
        private const string _defaultBuzonTributarioExe = "BuzonTributario.exe";

        /// <summary>
        /// Returns the resource program name rather than the AssemblyName constant;
        /// ConfigureIEBrowserEmulator builds the registry value name from this result.
        /// </summary>
        public override string GetAssemblyName() => Resources.ProgramName;

        public override string GetAssemblyDescription() => Resources.ProgramDescription;

        public override Image GetAssemblyIcon() => null;

        public override string GetAssemblyUrl() => "";

        /// <summary>
        /// Builds this module's list of book structures in a fixed order: 20 entries, one per
        /// business object, each tagged with AssemblyName. The company entry comes from
        /// GetCompanyInfoBookStructure instead of GetBookStructure.
        /// </summary>
        public override List<CLS_BookStructure> GetDefaultBookStruct()
        {
            List<LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.CLS_BookStructure> list = new List<LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.CLS_BookStructure>();
            CLS_Contacto_BAL item = new CLS_Contacto_BAL();
            list.Add(item.GetBookStructure(AssemblyName));
            CLS_FielTemporal_BAL item2 = new CLS_FielTemporal_BAL();
            list.Add(item2.GetBookStructure(AssemblyName));
            CLS_Comunicado_BAL item3 = new CLS_Comunicado_BAL();
            list.Add(item3.GetBookStructure(AssemblyName));
            CLS_Notificacion_BAL item4 = new CLS_Notificacion_BAL();
            list.Add(item4.GetBookStructure(AssemblyName));
            CLS_Configuracion_BAL item5 = new CLS_Configuracion_BAL();
            list.Add(item5.GetBookStructure(AssemblyName));
            CLS_Declaracion_BAL item6 = new CLS_Declaracion_BAL();
            list.Add(item6.GetBookStructure(AssemblyName));
            CLS_DeclaracionObligacion_BAL item7 = new CLS_DeclaracionObligacion_BAL();
            list.Add(item7.GetBookStructure(AssemblyName));
            CLS_TramiteDevolucionCompensacion_BAL item8 = new CLS_TramiteDevolucionCompensacion_BAL();
            list.Add(item8.GetBookStructure(AssemblyName));
            CLS_Certificado_BAL item9 = new CLS_Certificado_BAL();
            list.Add(item9.GetBookStructure(AssemblyName));
            CLS_DatosIdentificacion_BAL item10 = new CLS_DatosIdentificacion_BAL();
            list.Add(item10.GetBookStructure(AssemblyName));
            CLS_SucursalEstablecimiento_BAL item11 = new CLS_SucursalEstablecimiento_BAL();
            list.Add(item11.GetBookStructure(AssemblyName));
            CLS_Regimen_BAL item12 = new CLS_Regimen_BAL();
            list.Add(item12.GetBookStructure(AssemblyName));
            CLS_ActividadEconomica_BAL item13 = new CLS_ActividadEconomica_BAL();
            list.Add(item13.GetBookStructure(AssemblyName));
            CLS_Obligacion_BAL item14 = new CLS_Obligacion_BAL();
            list.Add(item14.GetBookStructure(AssemblyName));
            CLS_InformacionComplementaria_BAL item15 = new CLS_InformacionComplementaria_BAL();
            list.Add(item15.GetBookStructure(AssemblyName));
            CLS_OpinionCumplimiento_BAL item16 = new CLS_OpinionCumplimiento_BAL();
            list.Add(item16.GetBookStructure(AssemblyName));
            CLS_Indicador_BAL item17 = new CLS_Indicador_BAL();
            list.Add(item17.GetBookStructure(AssemblyName));
            CLS_Bitacora_BAL item18 = new CLS_Bitacora_BAL();
            list.Add(item18.GetBookStructure(AssemblyName));
            CLS_CompaniaBAL item19 = new CLS_CompaniaBAL();
            list.Add(item19.GetCompanyInfoBookStructure(AssemblyName));
            CLS_EstatusTramites_BAL item20 = new CLS_EstatusTramites_BAL();
            list.Add(item20.GetBookStructure(AssemblyName));
            return list;
        }
        /// <summary>
        /// Runs the full setup inside the transactions opened by CLS_CHKConnections and returns the
        /// base class result. Example: if every public property of the connection object is still
        /// null after StartConnectionsAndTransactions, the guard fails and nothing else runs. In
        /// that case 0 is returned with neither commit nor rollback.
        /// </summary>
        public override int ExecuteAssemblyBookStructure()
        {
            int result = 0;
            CLS_CHKConnections cLS_CHKConnections = new CLS_CHKConnections();
            try
            {
                cLS_CHKConnections.StartConnectionsAndTransactions();
                // Reflection check: setup proceeds only when at least one public property of the
                // connections object holds a value after starting.
                if (!(from p in cLS_CHKConnections.GetType().GetProperties()
                      select p.GetValue(cLS_CHKConnections)).All((object p) => p == null))
                {
                    // The static SqlHelper slot receives this object before any other step, and
                    // the catch block tests the same slot to decide whether to roll back.
                    SqlHelper.CHKConnections = cLS_CHKConnections;
                    // The base verification runs first, then the default objects, menu, ribbon and
                    // data are seeded. The commit comes only after the last step succeeds, so an
                    // exception anywhere below reaches the catch block before any commit.
                    result = base.ExecuteAssemblyBookStructure();
                    VerifyDefaultReport();
                    VerifyDefaultSubsets();
                    VerifyMenu();
                    VerifyRibbon();
                    FillDefaultDatabase();
                    // This registry write, and the XML file written further down, sit outside the
                    // SQL transaction, so a later rollback leaves them in place.
                    ConfigureIEBrowserEmulator();
                    CLS_Comunicado_BAL cLS_Comunicado_BAL = new CLS_Comunicado_BAL();
                    cLS_Comunicado_BAL.ChangeContentColumnLength();
                    CLS_Declaracion_BAL cLS_Declaracion_BAL = new CLS_Declaracion_BAL();
                    cLS_Declaracion_BAL.ChangeContentColumnLength();
                    CLS_Notificacion_BAL cLS_Notificacion_BAL = new CLS_Notificacion_BAL();
                    cLS_Notificacion_BAL.FixAttachments();
                    CreateXMLParameters();
                    cLS_CHKConnections.CloseWithCommit();
                    return result;
                }
            }
            catch (Exception ex)
            {
                // Rollback is attempted only when the static SqlHelper slot holds a connection
                // object, and it is issued on the local object.
                if (SqlHelper.CHKConnections != null)
                {
                    cLS_CHKConnections.CloseWithRollBack();
                }
                // The new exception carries only the original message prefixed with this method's
                // name; the inner exception and its stack are not attached.
                throw new Exception($"ExecuteAssemblyBookStructure: {ex.Message}");
            }
            return result;
        }
        /// <summary>
        /// Calls the GetOrCreate dashboard methods of three business objects in turn; nothing is
        /// returned or checked here.
        /// </summary>
        private void VerifyDefaultReport()
        {
            CLS_Declaracion_BAL cLS_Declaracion_BAL = new CLS_Declaracion_BAL();
            cLS_Declaracion_BAL.GetOrCreateDashboardDeclaraciones();
            CLS_TramiteDevolucionCompensacion_BAL cLS_TramiteDevolucionCompensacion_BAL = new CLS_TramiteDevolucionCompensacion_BAL();
            cLS_TramiteDevolucionCompensacion_BAL.GetOrCreateDashboardTramites();
            CLS_Indicador_BAL cLS_Indicador_BAL = new CLS_Indicador_BAL();
            cLS_Indicador_BAL.GetOrCreateDashboardIndicadores();
        }
        /// <summary>
        /// Same pattern as VerifyDefaultReport, applied to the default subsets of certificates and
        /// compliance opinions.
        /// </summary>
        private void VerifyDefaultSubsets()
        {
            CLS_Certificado_BAL cLS_Certificado_BAL = new CLS_Certificado_BAL();
            cLS_Certificado_BAL.GetOrCreateDefaultSubset();
            CLS_OpinionCumplimiento_BAL cLS_OpinionCumplimiento_BAL = new CLS_OpinionCumplimiento_BAL();
            cLS_OpinionCumplimiento_BAL.GetOrCreateDefaultSubset();
        }
        /// <summary>
        /// Builds the module's menu tree only when a lookup by program code returns no rows. If any
        /// row exists, the whole tree is left as it is, even when some entries are absent.
        /// </summary>
        private void VerifyMenu()
        {
            CLS_MenuInfo cLS_MenuInfo = new CLS_MenuInfo();
            cLS_MenuInfo.ParentId = 0;
            string programName = Resources.ProgramName;
            string programEXE = Resources.ProgramEXE;
            cLS_MenuInfo.ProgramCode = programName;
            CLS_MENU cLS_MENU = new CLS_MENU();
            List<CLS_MenuInfo> ejecutables = cLS_MENU.FindBy(cLS_MenuInfo);
            new CLS_Book();
            new CLS_SubSet();
            new CLS_ReportBAL();
            new CLS_IntegradorConfigBAL();
            // In this branch the list is null or empty, so the helper lookups by caption never
            // match and each call creates a new entry. The tree has a root with Configuración,
            // Operación, Reportes and Procesos beneath it, each with submenus. Their options
            // launch the same executable with an "&USR &PASS" parameter string whose last token
            // differs per option.
            if (ejecutables == null || ejecutables.Count == 0)
            {
                int parentId = cLS_MENU.CreateMenuItem(0, Resources.ProgramName, "", Resources.ProgramName);
                int parentId2 = CreateMenuItem(cLS_MENU, ejecutables, parentId, "Configuración", "", "BuzonTributario");
                int parentId3 = CreateMenuItem(cLS_MENU, ejecutables, parentId2, "Inicializa Sistema", "", "BuzonTributario");
                // "Configuración Fiel" is created twice, under Inicializa Sistema and under
                // Básica. Matching by caption alone would treat the second one as a duplicate if
                // the list ever held the first.
                CreateMenuOption(cLS_MENU, ejecutables, parentId3, "Configuración Fiel", "", "EXE", programEXE, "&USR &PASS BTF", CLS_Image.ConvertImageToByteArray(Resources.FielIcon, ImageFormat.Png), "", "BuzonTributario");
                int parentId4 = CreateMenuItem(cLS_MENU, ejecutables, parentId2, "Básica", "", "BuzonTributario");
                CreateMenuOption(cLS_MENU, ejecutables, parentId4, "Configuración Fiel", "", "EXE", programEXE, "&USR &PASS BTF", CLS_Image.ConvertImageToByteArray(Resources.FielIcon, ImageFormat.Png), "", "BuzonTributario");
                CreateMenuOption(cLS_MENU, ejecutables, parentId4, "Configuración General", "", "EXE", programEXE, "&USR &PASS BTI", CLS_Image.ConvertImageToByteArray(Resources.GeneralConfigIcon, ImageFormat.Png), "", "BuzonTributario");
                int parentId6 = CreateMenuItem(cLS_MENU, ejecutables, parentId, "Operación", "", "BuzonTributario");
                int parentId7 = CreateMenuItem(cLS_MENU, ejecutables, parentId6, "Diaria", "", "BuzonTributario");
                CreateMenuOption(cLS_MENU, ejecutables, parentId7, "Contactos", "", "EXE", programEXE, "&USR &PASS BTB", CLS_Image.ConvertImageToByteArray(Resources.ContactIcon, ImageFormat.Png), "", "BuzonTributario");
                CreateMenuOption(cLS_MENU, ejecutables, parentId7, "Comunicados", "", "EXE", programEXE, "&USR &PASS BTD", CLS_Image.ConvertImageToByteArray(Resources.ComunicadoIcon, ImageFormat.Png), "", "BuzonTributario");
                CreateMenuOption(cLS_MENU, ejecutables, parentId7, "Notificaciones", "", "EXE", programEXE, "&USR &PASS BTG", CLS_Image.ConvertImageToByteArray(Resources.NotificationIcon, ImageFormat.Png), "", "BuzonTributario");
                CreateMenuOption(cLS_MENU, ejecutables, parentId7, "Declaraciones", "", "EXE", programEXE, "&USR &PASS BTL", CLS_Image.ConvertImageToByteArray(Resources.DeclaracionIcon, ImageFormat.Png), "", "BuzonTributario");
                CreateMenuOption(cLS_MENU, ejecutables, parentId7, "Tramites", "", "EXE", programEXE, "&USR &PASS BTO", CLS_Image.ConvertImageToByteArray(Resources.TramiteIcon, ImageFormat.Png), "", "BuzonTributario");
                CreateMenuOption(cLS_MENU, ejecutables, parentId7, "Información Fiscal", "", "EXE", programEXE, "&USR &PASS BTX", CLS_Image.ConvertImageToByteArray(Resources.pageinfo_32x32, ImageFormat.Png), "", "BuzonTributario");
                CreateMenuOption(cLS_MENU, ejecutables, parentId7, "Opinion de cumplimiento", "", "EXE", programEXE, "&USR &PASS BTAC", CLS_Image.ConvertImageToByteArray(Resources.OpinionCumplimiento, ImageFormat.Png), "", "BuzonTributario");
                int parentId8 = CreateMenuItem(cLS_MENU, ejecutables, parentId, "Reportes", "", "BuzonTributario");
                int parentId9 = CreateMenuItem(cLS_MENU, ejecutables, parentId8, "Operativos", "", "BuzonTributario");
                CreateMenuOption(cLS_MENU, ejecutables, parentId9, "Certificados", "", "EXE", programEXE, "&USR &PASS BTY", CLS_Image.ConvertImageToByteArray(Resources.Certificados, ImageFormat.Png), "", "BuzonTributario");
                CreateMenuOption(cLS_MENU, ejecutables, parentId9, "Historial de Declaraciones", "", "EXE", programEXE, "&USR &PASS BTAA", CLS_Image.ConvertImageToByteArray(Resources.Reports_icon, ImageFormat.Png), "", "BuzonTributario");
                CreateMenuOption(cLS_MENU, ejecutables, parentId9, "Historial de Tramites", "", "EXE", programEXE, "&USR &PASS BTAB", CLS_Image.ConvertImageToByteArray(Resources.Reports_icon, ImageFormat.Png), "", "BuzonTributario");
                CreateMenuOption(cLS_MENU, ejecutables, parentId9, "Reporte General", "", "EXE", programEXE, "&USR &PASS BTAF", CLS_Image.ConvertImageToByteArray(Resources.GeneralReportIcon, ImageFormat.Png), "", "BuzonTributario");
                int parentId10 = CreateMenuItem(cLS_MENU, ejecutables, parentId, "Procesos", "", "BuzonTributario");
                CreateMenuOption(cLS_MENU, ejecutables, parentId10, "Verificación de tablas", "", "EXE", programEXE, "&USR &PASS CHK", CLS_Image.ConvertImageToByteArray(Resources.CHKIcon, ImageFormat.Png), "", "BuzonTributario");
                // The task list is created or updated first, while the arguments are evaluated,
                // and its id becomes the OptionId of this LISTA option.
                CreateMenuOption(cLS_MENU, ejecutables, parentId10, "Procesos iniciales", "", "LISTA", CreateOrUpdateInitialTaskList(), null, "", "BuzonTributario");
            }
        }
        /// <summary>
        /// Finds the task list with code InitialProcesses or starts a new one, refreshes its name,
        /// description and silent mode, adds missing items, and returns its id. It saves only when
        /// the list is new (Id &lt;= 0) or an item was added; otherwise the stored id is returned
        /// unchanged.
        /// </summary>
        private int CreateOrUpdateInitialTaskList()
        {
            try
            {
                CLS_TaskList cLS_TaskList = new CLS_TaskList();
                CLS_TaskListInfo cLS_TaskListInfo = new CLS_TaskListInfo();
                cLS_TaskListInfo.Code = "InitialProcesses";
                List<CLS_TaskListInfo> list = cLS_TaskList.FindBy(cLS_TaskListInfo);
                if (list != null && list.Count > 0)
                {
                    // When several lists share the code, only the first one found is loaded by id.
                    cLS_TaskList = new CLS_TaskList(list[0].Id);
                }
                if (cLS_TaskList.ListDetail == null)
                {
                    cLS_TaskList.ListDetail = new List<CLS_TaskItemInfo>();
                }
                cLS_TaskList.Code = cLS_TaskListInfo.Code;
                cLS_TaskList.Name = "Procesos Iniciales";
                cLS_TaskList.Description = "Lista de procesos que serán ejecutados al inicializar Minetra.";
                cLS_TaskList.IsSilenceMode = true;
                bool flag = false;
                CLS_ClientConfiguration cLS_ClientConfiguration = new CLS_ClientConfiguration();
                // A positive option type from the client configuration names a menu option that is
                // turned into a task item; zero or less skips this block.
                int optionType = cLS_ClientConfiguration.GetOptionType();
                CLS_OptionType cLS_OptionType = new CLS_OptionType();
                int id = cLS_OptionType.GetId("EXE");
                if (optionType > 0)
                {
                    CLS_TaskItemInfo cLS_TaskItemInfo = new CLS_TaskItemInfo();
                    CLS_MENU_FILE cLS_MENU_FILE = new CLS_MENU_FILE();
                    CLS_MenuOptionInfo menuOption = cLS_MENU_FILE.GetMenuOption(optionType);
                    cLS_TaskItemInfo = new CLS_TaskItemInfo();
                    cLS_TaskItemInfo.ItemTypeId = menuOption.ItemType;
                    // For an EXE option the item stores the launch parameters and the file path;
                    // for any other type it stores the long and short descriptions instead.
                    cLS_TaskItemInfo.ItemParam = ((cLS_TaskItemInfo.ItemTypeId == id) ? menuOption.Parameters : menuOption.LongDescription);
                    cLS_TaskItemInfo.ItemDescription = ((cLS_TaskItemInfo.ItemTypeId == id) ? menuOption.FileFullPath : menuOption.ShortDescription);
                        int id2 = cLS_OptionType.GetId("LISTA");
                        // The item is added only if it meets four conditions. It must not point
                        // back at this list by name or by id text, and it must not itself be a
                        // LISTA item. No existing item may share its type, parameter and
                        // description. Example: for a list with Id 7, a candidate whose parameter
                        // is "7" is rejected.
                        if (cLS_TaskItemInfo.ItemDescription.Trim() != cLS_TaskList.Name.Trim() && cLS_TaskItemInfo.ItemParam.Trim() != cLS_TaskList.Id.ToString() && cLS_TaskItemInfo.ItemTypeId != id2 && cLS_TaskList.ListDetail.Find((CLS_TaskItemInfo x) => x.ItemTypeId == cLS_TaskItemInfo.ItemTypeId && x.ItemParam == cLS_TaskItemInfo.ItemParam && x.ItemDescription == cLS_TaskItemInfo.ItemDescription) == null)
                        {
                            cLS_TaskList.ListDetail.Add(cLS_TaskItemInfo);
                            flag = true;
                        }
                }
                // Default item: the module executable with the "&USR &PASS BTAE 1" parameters,
                // added once. An exact match on type, parameter and description counts as already
                // present.
                CLS_TaskItemInfo cLS_TaskItemInfo2 = new CLS_TaskItemInfo();
                cLS_TaskItemInfo2.ItemTypeId = id;
                cLS_TaskItemInfo2.ItemParam = "&USR &PASS BTAE 1";
                cLS_TaskItemInfo2.ItemDescription = _defaultBuzonTributarioExe;
                if (cLS_TaskList.ListDetail.Find((CLS_TaskItemInfo x) => x.ItemTypeId == cLS_TaskItemInfo2.ItemTypeId && x.ItemParam == cLS_TaskItemInfo2.ItemParam && x.ItemDescription == cLS_TaskItemInfo2.ItemDescription) == null)
                {
                    cLS_TaskList.ListDetail.Add(cLS_TaskItemInfo2);
                    flag = true;
                }
                // Example: an existing list with Id 12 that already holds both items leaves flag
                // false, so 12 is returned without saving. A new list has Id 0 and is always
                // saved, and the id from SaveTaskList is returned.
                return cLS_TaskList.Id <= 0 || flag ? cLS_TaskList.SaveTaskList() : cLS_TaskList.Id;
            }
            catch (Exception ex)
            {
                // Wraps any failure, keeping only the message, so the caller sees this method's
                // name first.
                throw new Exception($"CreateOrUpdateInitialTaskList: {ex.Message}");
            }
        }
        /// <summary>
        /// Builds the module's ribbon only once: if any ribbon row has a Description or ProgramCode
        /// equal to AssemblyName, the method returns without changes. Otherwise it inserts a root,
        /// a General group holding the operation options, and a Reportes group holding the general
        /// report.
        /// </summary>
        private void VerifyRibbon()
        {
            CLS_RibbonConfiguration cLS_RibbonConfiguration = new CLS_RibbonConfiguration();            
            DataTable simpleTable = cLS_RibbonConfiguration.GetSimpleTable();
            // The filter is a DataTable expression built from the constant, so both columns are
            // compared with the literal text of AssemblyName.
            DataRow[] array = simpleTable.Select($"Description = '{AssemblyName}' or ProgramCode = '{AssemblyName}'");

            if (array.Length > 0)
            {
                return;
            }

            CLS_RibbonConfigurationInfo parentInfo = new CLS_RibbonConfigurationInfo
            {
                Descripcion = Resources.ProgramName,
                ParentId = 0,
                Order = 0,
                ItemType = 0,
                ProgramCode = Resources.ProgramName
            };
            // The root entry has ItemType 0 and ParentId 0. Its id is kept in newIDCfg because
            // parentId is reused for each group.
            int parentId = cLS_RibbonConfiguration.InsertParent(parentInfo);

            int newIDCfg = parentId;

            parentInfo = new CLS_RibbonConfigurationInfo
            {
                Descripcion = "General",
                ParentId = newIDCfg,
                Order = 0,
                ItemType = 1,
                ProgramCode = Resources.ProgramName
            };
            parentId = cLS_RibbonConfiguration.InsertParent(parentInfo);

            List<string> operacionOpciones = new List<string>
            {
                "Contactos",
                "Comunicados",
                "Notificaciones",
                "Declaraciones",
                "Tramites"
            };

            // The option table is read once and used by both loops. Column 0 holds the option id
            // and column 1 the description shown on the ribbon.
            DataTable tablaOpciones = cLS_RibbonConfiguration.GetOptionMenu();
            foreach (string opcion in operacionOpciones)
            {
                // An option name with no row, or with a blank description, is skipped, so the
                // group can end up with fewer than five children. The null-conditional chain also
                // covers a null table.
                DataRow[] select = tablaOpciones?.Select($"Opcion = '{opcion}'");
                DataRow filaOpcion = select?.FirstOrDefault();
                string descripcion = filaOpcion?[1]?.ToString() ?? null;
                if (!string.IsNullOrWhiteSpace(descripcion))
                {
                    int optionMenuId = Convert.ToInt32(filaOpcion[0]);
                    parentInfo = new CLS_RibbonConfigurationInfo
                    {
                        Descripcion = descripcion,
                        ItemType = 2,
                        MenuOptionId = optionMenuId,
                        ParentId = parentId,
                        ProgramCode = Resources.ProgramName
                    };
                    cLS_RibbonConfiguration.InsertChild(parentInfo);
                }
            }
            // The Reportes group hangs from the root (newIDCfg), not from General.
            parentInfo = new CLS_RibbonConfigurationInfo
            {
                Descripcion = "Reportes",
                ParentId = newIDCfg,
                Order = 0,
                ItemType = 1,
                ProgramCode = Resources.ProgramName
            };
            parentId = cLS_RibbonConfiguration.InsertParent(parentInfo);
            List<string> reportesOpciones = new List<string>
            {
                "Reporte General"
            };
    
            foreach (string opcion in reportesOpciones)
            {
                DataRow[] select = tablaOpciones?.Select($"Opcion = '{opcion}'");
                DataRow filaOpcion = select?.FirstOrDefault();
                string descripcion = filaOpcion?[1]?.ToString() ?? null;
                if (!string.IsNullOrWhiteSpace(descripcion))
                {
                    int optionMenuId = Convert.ToInt32(filaOpcion[0]);
                    parentInfo = new CLS_RibbonConfigurationInfo
                    {
                        Descripcion = descripcion,
                        ItemType = 2,
                        MenuOptionId = optionMenuId,
                        ParentId = parentId,
                        ProgramCode = Resources.ProgramName
                    };
                    cLS_RibbonConfiguration.InsertChild(parentInfo);
                }
            }
        }

        /// <summary>
        /// Replaces ParametrosBuzonTributario.xml with the text of the embedded resource. Any
        /// exception from the delete, the open or the write is swallowed, so setup continues and
        /// commits even when the file is not written.
        /// </summary>
        public void CreateXMLParameters()
        {
            try
            {
                string ParentScriptPath = string.Format("{0}\\ParametrosBuzonTributario.xml", Environment.CurrentDirectory);
                if(File.Exists(ParentScriptPath))
                {
                    File.Delete(ParentScriptPath);
                }                
                // The path depends on Environment.CurrentDirectory, not on the assembly's
                // location, so the file lands wherever the process was started from.
                StreamWriter file = new StreamWriter(ParentScriptPath);
                file.Write(Resources.ParametrosBuzonTributario);
                file.Close();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Each CreateMenuItem/CreateMenuOption overload returns the id of an entry in Menus whose
        /// OptionName equals the caption. It asks CLS_MENU to create one only when there is no
        /// match, and a null Menus list means every call creates. This overload matches on
        /// MenuConfig.OptionName.
        /// </summary>
        public int CreateMenuItem(CLS_MENU MenuBAL, List<CLS_MenuInfo> Menus, CLS_MenuInfo MenuConfig, CLS_MenuOptionInfo OptionConfig)
        {
            if (Menus != null)
            {
                CLS_MenuInfo cLS_MenuInfo = Menus.Find((CLS_MenuInfo x) => x.OptionName == MenuConfig.OptionName);
                if (cLS_MenuInfo != null)
                {
                    return cLS_MenuInfo.Id;
                }
            }
            return MenuBAL.CreateMenuItem(MenuConfig, OptionConfig);
        }

        /// <summary>
        /// Matches on caption only: ParentId is not compared, so a same-named entry under another
        /// parent is reused.
        /// </summary>
        public int CreateMenuItem(CLS_MENU MenuBAL, List<CLS_MenuInfo> Menus, int ParentId, string Caption, string Description, string ProgramCode)
        {
            if (Menus != null)
            {
                CLS_MenuInfo cLS_MenuInfo = Menus.Find((CLS_MenuInfo x) => x.OptionName == Caption);
                if (cLS_MenuInfo != null)
                {
                    return cLS_MenuInfo.Id;
                }
            }
            return MenuBAL.CreateMenuItem(ParentId, Caption, Description, ProgramCode);
        }

        /// <summary>
        /// Overload taking a numeric OptionId, used for the LISTA option that points at a task list
        /// instead of an executable.
        /// </summary>
        public int CreateMenuOption(CLS_MENU MenuBAL, List<CLS_MenuInfo> Menus, int ParentId, string Caption, string Description, string OptionType, int OptionId, byte[] Icon, string UrlDocumentation, string ProgramCode)
        {
            if (Menus != null)
            {
                CLS_MenuInfo cLS_MenuInfo = Menus.Find((CLS_MenuInfo x) => x.OptionName == Caption);
                if (cLS_MenuInfo != null)
                {
                    return cLS_MenuInfo.Id;
                }
            }
            return MenuBAL.CreateMenuOption(ParentId, Caption, Description, OptionType, OptionId, Icon, UrlDocumentation, ProgramCode, "");
        }

        /// <summary>
        /// Overload for options that launch a file. AssemblyPath and Parameters are passed through
        /// unchanged, and an empty string is sent as the last argument.
        /// </summary>
        public int CreateMenuOption(CLS_MENU MenuBAL, List<CLS_MenuInfo> Menus, int ParentId, string Caption, string Description, string OptionType, string AssemblyPath, string Parameters, byte[] Icon, string UrlDocumentacion, string ProgramCode)
        {
            if (Menus != null)
            {
                CLS_MenuInfo cLS_MenuInfo = Menus.Find((CLS_MenuInfo x) => x.OptionName == Caption);
                if (cLS_MenuInfo != null)
                {
                    return cLS_MenuInfo.Id;
                }
            }
            return MenuBAL.CreateMenuOption(ParentId, Caption, Description, OptionType, AssemblyPath, Parameters, Icon, UrlDocumentacion, ProgramCode, "");
        }
        /// <summary>
        /// Sets a per-user DWORD value under FEATURE_BROWSER_EMULATION named after
        /// GetAssemblyName() plus ".exe", creating the key if it is absent. It returns true once
        /// the value is written.
        /// </summary>
        private bool ConfigureIEBrowserEmulator()
        {
            RegistryKey registryKey = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\Internet Explorer\\Main\\FeatureControl\\FEATURE_BROWSER_EMULATION", writable: true);
            if (registryKey == null)
            {
                registryKey = Registry.CurrentUser.CreateSubKey("SOFTWARE\\Microsoft\\Internet Explorer\\Main\\FeatureControl\\FEATURE_BROWSER_EMULATION");
            }
            registryKey.SetValue(string.Format("{0}.exe", GetAssemblyName()), 11001, RegistryValueKind.DWord);
            registryKey.Close();
            return true;
        }
        /// <summary>
        /// Delegates default data for procedure statuses to CLS_EstatusTramites_BAL and rewraps any
        /// failure with this method's name. The exception then reaches the catch in
        /// ExecuteAssemblyBookStructure, which adds its own prefix.
        /// </summary>
        private void FillDefaultDatabase()
        {
            try
            {
                CLS_EstatusTramites_BAL cLS_EstatusTramites_BAL = new CLS_EstatusTramites_BAL();
                cLS_EstatusTramites_BAL.FillDefaultDatabase();
            }
            catch (Exception ex)
            {
                throw new Exception("FillDefaultDatabase: " + ex.Message);
            }
        }
    }
}

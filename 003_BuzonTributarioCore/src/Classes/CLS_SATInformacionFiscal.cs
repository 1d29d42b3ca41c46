/*
 * Scrapes a taxpayer's fiscal record from the tax authority's web portal in a hidden WebBrowser
 * and stores it through the business-layer classes. Start sets the step to Login and loads the
 * login page. Every later move happens in SATWebBrowser_DocumentCompleted, which dispatches on the
 * static CurrentStep; each Perform method reads the loaded page, sets the next step, then
 * navigates or fires a page event that raises the next completion. The steps run in a fixed order:
 * login, identification, fiscal location, branches, tax profile, complementary data, logout.
 * Identification and fiscal location share datosIdentificacionInfo and hasChange, and the
 * select-driven steps share changeOption and their index fields to alternate between choosing an
 * option and reading its tables.
 */
using BuzonTributarioCore.BusinessLayer;
using BuzonTributarioCore.EntityObjects;
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

namespace BuzonTributarioCore.Classes
{
    /// <summary>
    /// Members not declared here, such as HideWebBrowser, ConnectionString, FielConfig, Wait and
    /// ProcessError, come through CLS_SatWebBase; this class supplies the step logic and overrides
    /// the DocumentCompleted handler.
    /// </summary>
    public class CLS_SATInformacionFiscal : CLS_SatWebBase
    {
        #region BAL
        /// <summary>
        /// Data-access objects, one per stored kind of record; all are created in Start, so no step
        /// method may run before Start.
        /// </summary>
        private CLS_DatosIdentificacion_BAL datosIdentificacionBAL;
        private CLS_SucursalEstablecimiento_BAL sucursalEstablecimientoBAL;
        private CLS_Regimen_BAL regimenBAL;
        private CLS_ActividadEconomica_BAL actividadEconomicaBAL;
        private CLS_Obligacion_BAL obligacionBAL;
        private CLS_InformacionComplementaria_BAL informacionComplementariaBAL;
        #endregion
        #region Properties
        #region Type Of Process To Sync
        protected override CLS_Bitacora_Info.SyncProcessType SyncProcess { get; set; } = CLS_Bitacora_Info.SyncProcessType.InformacionFiscal;
        #endregion
        #endregion
        #region Entities
        /// <summary>
        /// Built or loaded by PerformIdentification, then completed and saved by
        /// PerformFiscalLocation, which dereferences it without a null check, so the identification
        /// step must run first.
        /// </summary>
        private CLS_DatosIdentificacion_Info datosIdentificacionInfo;
        #endregion
        #region Variables
        /// <summary>
        /// Static, so it is one value shared by every instance; the DocumentCompleted handler
        /// dispatches on it and each step sets it before navigating away.
        /// </summary>
        public static Steps CurrentStep;
        /// <summary>
        /// Index of the next option in the tax-profile select; it starts at 1, so child 0 of the
        /// select is never chosen.
        /// </summary>
        private int taxProfileIndex = 1;
        /// <summary>
        /// Index of the next option in the complementary-data select, also starting at 1 so child 0
        /// is skipped.
        /// </summary>
        private int complementaryDataIndex = 1;
        /// <summary>
        /// Shared by the branches, tax-profile and complementary steps: false means the next page
        /// load chooses an option, true means one was chosen and its results are read. Each step
        /// moves on only from its false branch, so the next step always starts with it false.
        /// </summary>
        private bool changeOption;
        /// <summary>
        /// Same two-phase flag for the state select inside the branches step.
        /// </summary>
        private bool changeSubOption;
        /// <summary>
        /// Set by identification when the situation date differs and by fiscal location on any
        /// field change; fiscal location saves the record when it is set or the record is new.
        /// </summary>
        private bool hasChange;
        /// <summary>
        /// Next state option to select; reset to 1 whenever the branch type advances.
        /// </summary>
        private int branchesStateIndex = 1;
        /// <summary>
        /// Index into the branch-type radio inputs; 0 is stored as status "Abierta" and any other
        /// value as "Cerrada".
        /// </summary>
        private int branchesTypeIndex = 0;
        #endregion
        #region Enums
        /// <summary>
        /// Order of the scrape; each value selects the method SATWebBrowser_DocumentCompleted calls
        /// on the next completed page load.
        /// </summary>
        public enum Steps
        {
            Login = 0,
            OnIdentification = 1,
            OnFiscalLocation = 2,
            OnBranchesOrEstablishments = 3,
            OnTaxProfile = 4,
            OnComplementaryData = 5,
            Logout = 10
        }
        #endregion
        #region Constructors
        public CLS_SATInformacionFiscal() { }
        public CLS_SATInformacionFiscal(WebBrowser webBrowser) : base(webBrowser) { }
        #endregion
        #region Public Methods
        /// <summary>
        /// Prepares data access, resets the finished flag and step, and loads the login page; the
        /// scrape then runs from page-load events. With WaitForFinish set it blocks until
        /// completion or TimeOut and raises any recorded error as an exception.
        /// </summary>
        public override void Start(CLS_FielTemporalInfo fielConfig)
        {
            try
            {
                // Each run builds fresh data-access objects from the current ConnectionString.
                datosIdentificacionBAL = new CLS_DatosIdentificacion_BAL(ConnectionString);
                sucursalEstablecimientoBAL = new CLS_SucursalEstablecimiento_BAL(ConnectionString);
                regimenBAL = new CLS_Regimen_BAL(ConnectionString);
                actividadEconomicaBAL = new CLS_ActividadEconomica_BAL(ConnectionString);
                obligacionBAL = new CLS_Obligacion_BAL(ConnectionString);
                informacionComplementariaBAL = new CLS_InformacionComplementaria_BAL(ConnectionString);
                FielConfig = fielConfig;
                IsFinished = false;
                CurrentStep = Steps.Login;
                // Only starts the sequence: the Login step runs when this page's DocumentCompleted
                // fires.
                HideWebBrowser.Navigate(Links.LoginPage);
                if (WaitForFinish)
                {
                    // A positive TimeOut bounds the wait, and if the run has not finished by then
                    // the timeout message goes to ProcessError; zero or a negative value waits
                    // without a limit.
                    if (TimeOut > 0)
                    {
                        WaitToComplete(TimeOut);
                        if (!IsFinished) { ProcessError("Tiempo de espera finalizado."); }
                    }
                    else
                    {
                        WaitToComplete();
                    }
                    // A non-empty ErrorMessage after the wait is raised to the caller; without
                    // WaitForFinish, Start returns right after navigating and reports nothing.
                    if (!string.IsNullOrEmpty(ErrorMessage)) { throw new Exception(ErrorMessage); }
                }
            }
            catch (Exception ex)
            {
                // Rewraps any failure as a new exception that carries only the message text.
                throw new Exception(ex.Message);
            }
        }
        #endregion
        #region Steps
        /// <summary>
        /// Fills the login form with the RFC from FielConfig and the CIEC password from the default
        /// configuration, submits it, and moves to OnIdentification so the page loaded after submit
        /// is checked for a login error.
        /// </summary>
        private void PerformLogin()
        {
            try
            {
                var configuracion = new CLS_Configuracion_BAL(ConnectionString).GetDefaultObject();
                var password = configuracion?.ClaveCIEC;
                // Fails before touching the page when no password is set, and also when
                // GetDefaultObject returns null, since the null-conditional leaves password null.
                if (string.IsNullOrEmpty(password)) { throw new Exception("No se tiene configurado la clave CIEC en el sistema."); }
                HideWebBrowser.Document.GetElementById(Controls.Login.RFCInput).SetAttribute("value", FielConfig.RFC);
                HideWebBrowser.Document.GetElementById(Controls.Login.PasswordInput).SetAttribute("value", password);
                HideWebBrowser.Document.GetElementById(Controls.Login.FormLogin).InvokeMember("submit");
                CurrentStep = CLS_SATInformacionFiscal.Steps.OnIdentification;
            }
            catch (Exception ex) { throw new Exception("PerformLogin: " + ex.Message); }
        }
        /// <summary>
        /// Treats the trimmed text of the third td whose markup contains the result label name as a
        /// login error and throws it; it never returns true, so a false result means no message was
        /// found.
        /// </summary>
        private bool CheckForLoginError()
        {
            try
            {
                // ElementAtOrDefault(2) yields null when fewer than three cells match, which makes
                // the text empty and lets the check pass.
                var loginErrorMessage = HideWebBrowser.Document.GetElementsByTagName("td")?
                    .Cast<HtmlElement>()
                    .Select(element => element)
                    .ToList()?
                    .Where(element => element.OuterHtml.Contains(Controls.Login.LabelResult))?
                    .ToList()?
                    .ElementAtOrDefault(2)?.InnerText?.Trim() ?? string.Empty;
                if (!string.IsNullOrEmpty(loginErrorMessage))
                {
                    // The thrown message, prefixed with this method's name, reaches ProcessError
                    // in the DocumentCompleted handler, and CurrentStep stays at OnIdentification.
                    throw new Exception(loginErrorMessage);
                }
                return false;
            }
            catch (Exception ex) { throw new Exception("CheckForLoginError: " + ex.Message); }

        }
        /// <summary>
        /// Reads the identification inputs, then reuses the stored record for this RFC and
        /// situation date or builds a new one; nothing is saved here, since PerformFiscalLocation
        /// saves the combined record.
        /// </summary>
        private void PerformIdentification()
        {
            try
            {
                var controls = HideWebBrowser.Document.GetElementsByTagName("input");
                // When the page has no input elements, the step ends the run through PerformLogOut
                // instead of moving on.
                if (controls != null && controls.Count > 0)
                {
                    var rfc = controls.GetElementsByName(Controls.Identification.RFCInput)?[0]?.GetAttribute("value")?.Trim();
                    var situationDate = controls.GetElementsByName(Controls.Identification.FechaSituacionInput)?[0]?.GetAttribute("value")?.Trim();
                    var constitutionDateString = controls.GetElementsByName(Controls.Identification.FechaConstitucion)?[0]?.GetAttribute("value")?.Trim();
                    // Dates arrive as day/month/year: "05/03/2020" parses to 5 March 2020. An
                    // empty field gives DateTime.MinValue, and text in another format throws
                    // FormatException, which ends the step with an error.
                    DateTime situationDateTime = !string.IsNullOrEmpty(situationDate) ? DateTime.ParseExact(situationDate, "dd/MM/yyyy", CultureInfo.InvariantCulture) : DateTime.MinValue;
                    // A null result means the record is built from the page below, with no Id set.
                    datosIdentificacionInfo = datosIdentificacionBAL.GetEntityObjectByRFCAndSituationDate(rfc, situationDateTime);
                    if (datosIdentificacionInfo == null)
                    {
                        datosIdentificacionInfo = new CLS_DatosIdentificacion_Info
                        {
                            RazonSocial = controls.GetElementsByName(Controls.Identification.RazonSocialInput)?[0]?.GetAttribute("value")?.Trim(),
                            RFC = rfc,
                            FechaConstitucion = !string.IsNullOrEmpty(constitutionDateString) ? DateTime.ParseExact(constitutionDateString, "dd/MM/yyyy", CultureInfo.InvariantCulture) : DateTime.MinValue,
                            Situacion = controls.GetElementsByName(Controls.Identification.SituacionInput)?[0]?.GetAttribute("value")?.Trim(),
                            DetalleSituacion = controls.GetElementsByName(Controls.Identification.DetalleSituacionInput)?[0]?.GetAttribute("value")?.Trim(),
                            FechaSituacion = situationDateTime
                        };
                    }
                    else
                    {
                        // An existing record has its situation fields refreshed only when the
                        // stored date differs from the page, and only then is hasChange set.
                        if (datosIdentificacionInfo.FechaSituacion != situationDateTime)
                        {
                            datosIdentificacionInfo.Situacion = controls.GetElementsByName(Controls.Identification.SituacionInput)?[0]?.GetAttribute("value")?.Trim();
                            datosIdentificacionInfo.DetalleSituacion = controls.GetElementsByName(Controls.Identification.DetalleSituacionInput)?[0]?.GetAttribute("value")?.Trim();
                            datosIdentificacionInfo.FechaSituacion = situationDateTime;
                            hasChange = true;
                        }
                    }
                    // The record is kept in the field across the navigation so the fiscal-location
                    // step can finish and save it.
                    CurrentStep = CLS_SATInformacionFiscal.Steps.OnFiscalLocation;
                    HideWebBrowser.Navigate(Links.FiscalLocationPage);
                }
                else
                {
                    PerformLogOut();
                }
            }
            catch (Exception ex) { throw new Exception("PerformIdentification: " + ex.Message); }
        }
        /// <summary>
        /// Completes datosIdentificacionInfo with address and contact fields from the
        /// fiscal-location page, saves it when it is new or anything changed, and moves on to the
        /// branches page.
        /// </summary>
        private void PerformFiscalLocation()
        {
            try
            {
                var controls = HideWebBrowser.Document.GetElementsByTagName("input");
                if (controls != null && controls.Count > 0)
                {
                    var fechaAltaDomicilio = controls.GetElementsByName(Controls.Identification.FechaAltaDomicilioInput)?[0]?.GetAttribute("value")?.Trim();
                    var telFijo = controls.GetElementsByName(Controls.Identification.TelFijoInput)?[0]?.GetAttribute("value")?.Trim();
                    var telMovil = controls.GetElementsByName(Controls.Identification.TelMovilInput)?[0]?.GetAttribute("value")?.Trim();
                    var correo = controls.GetElementsByName(Controls.Identification.CorreoInput)?[0]?.GetAttribute("value")?.Trim();
                    var fechaAlta = !string.IsNullOrEmpty(fechaAltaDomicilio) ? DateTime.ParseExact(fechaAltaDomicilio, "dd/MM/yyyy", CultureInfo.InvariantCulture) : DateTime.MinValue;
                    // The whole address block is rewritten when the record is new (Id 0, as one
                    // built in PerformIdentification), when the address start date differs, or
                    // when no state name is stored yet.
                    if (datosIdentificacionInfo.Id == 0 || datosIdentificacionInfo.FechaAltaDomicilio != fechaAlta.Date || string.IsNullOrEmpty(datosIdentificacionInfo.NombreEntidadFederativa))
                    {
                        datosIdentificacionInfo.EstatusDomicilio = controls.GetElementsByName(Controls.Identification.EstatusDomicilioInput)?[0]?.GetAttribute("value")?.Trim();
                        datosIdentificacionInfo.EstatusContribuyenteDomicilio = controls.GetElementsByName(Controls.Identification.EstatusContribuyenteDomicilioInput)?[0]?.GetAttribute("value")?.Trim();
                        datosIdentificacionInfo.FechaAltaDomicilio = fechaAlta;
                        datosIdentificacionInfo.AD = controls.GetElementsByName(Controls.Identification.ADInput)?[0]?.GetAttribute("value")?.Trim();
                        datosIdentificacionInfo.NombreEntidadFederativa = controls.GetElementsByName(Controls.Identification.NombreEntidadFederativaInput)?[0]?.GetAttribute("value")?.Trim();
                        datosIdentificacionInfo.NombreMunicipio = controls.GetElementsByName(Controls.Identification.NombreMunicipioInput)?[0]?.GetAttribute("value")?.Trim();
                        datosIdentificacionInfo.NombreLocalidad = controls.GetElementsByName(Controls.Identification.NombreLocalidadInput)?[0]?.GetAttribute("value")?.Trim();
                        datosIdentificacionInfo.NombreColonia = controls.GetElementsByName(Controls.Identification.NombreColoniaInput)?[0]?.GetAttribute("value")?.Trim();
                        datosIdentificacionInfo.NombreVialidad = controls.GetElementsByName(Controls.Identification.NombreVialidad)?[0]?.GetAttribute("value")?.Trim();
                        datosIdentificacionInfo.NumeroExterior = controls.GetElementsByName(Controls.Identification.NumeroExteriorInput)?[0]?.GetAttribute("value")?.Trim();
                        datosIdentificacionInfo.NumeroInterior = controls.GetElementsByName(Controls.Identification.NumeroInteriorInput)?[0]?.GetAttribute("value")?.Trim();
                        datosIdentificacionInfo.EntreCalle = controls.GetElementsByName(Controls.Identification.EntreCalleInput)?[0]?.GetAttribute("value")?.Trim();
                        datosIdentificacionInfo.YCalle = controls.GetElementsByName(Controls.Identification.YCalleInput)?[0]?.GetAttribute("value")?.Trim();
                        datosIdentificacionInfo.TipoVialidad = controls.GetElementsByName(Controls.Identification.TipoVialidadInput)?[0]?.GetAttribute("value")?.Trim();
                        datosIdentificacionInfo.CodigoPostal = controls.GetElementsByName(Controls.Identification.CodigoPostalInput)?[0]?.GetAttribute("value")?.Trim();
                        datosIdentificacionInfo.TipoInmueble = controls.GetElementsByName(Controls.Identification.TipoInmuebleInput)?[0]?.GetAttribute("value")?.Trim();
                        datosIdentificacionInfo.Referencias = controls.GetElementsByName(Controls.Identification.ReferenciasInput)?[0]?.GetAttribute("value")?.Trim();
                        hasChange = true;
                    }
                    // Phone and email are compared one by one, so a change to any single one is
                    // enough to set hasChange and save.
                    if (datosIdentificacionInfo.Id == 0 || datosIdentificacionInfo.TelFijo != telFijo)
                    {
                        datosIdentificacionInfo.TelFijo = telFijo;
                        hasChange = true;
                    }
                    if (datosIdentificacionInfo.Id == 0 || datosIdentificacionInfo.TelMovil != telMovil)
                    {
                        datosIdentificacionInfo.TelMovil = telMovil;
                        hasChange = true;
                    }
                    if (datosIdentificacionInfo.Id == 0 || datosIdentificacionInfo.Correo != correo)
                    {
                        datosIdentificacionInfo.Correo = correo;
                        hasChange = true;
                    }
                    // hasChange may already be true from PerformIdentification, so a changed
                    // situation is saved here even when the address is the same.
                    if (datosIdentificacionInfo.Id == 0 || hasChange)
                    {
                        datosIdentificacionBAL.Save(datosIdentificacionInfo);
                    }
                    CurrentStep = CLS_SATInformacionFiscal.Steps.OnBranchesOrEstablishments;
                    HideWebBrowser.Navigate(Links.BranchesOrEstablishmentsPage);
                }
                else
                {
                    PerformLogOut();
                }
            }
            catch (Exception ex) { throw new Exception("PerformFiscalLocation: " + ex.Message); }
        }
        /// <summary>
        /// Walks every branch type and, within it, every state option, reading the branch table for
        /// each pair across page loads. With changeOption false it clicks the next type; with
        /// changeSubOption false it selects the next state and fires onchange; on a later call with
        /// changeSubOption true it reads the table, advances the state and recurses to select the
        /// next one.
        /// </summary>
        private void PerformBranchesOrEstablishments()
        {
            try
            {
                if (!changeOption)
                {
                    var controls = HideWebBrowser.Document.GetElementsByTagName("input")?.GetElementsByName(Controls.Branches.BranchesTypeInput);
                    // Once the type index passes the last radio input (for example index 2 with
                    // two inputs), the step is done and the tax-profile page loads, with
                    // changeOption still false as the next step needs.
                    if (branchesTypeIndex > (controls.Count - 1))
                    {
                        CurrentStep = CLS_SATInformacionFiscal.Steps.OnTaxProfile;
                        HideWebBrowser.Navigate(Links.TaxProfilePage);
                        return;
                    }
                    controls[branchesTypeIndex]?.InvokeMember("click");
                    Wait(1);
                    changeOption = true;
                }
                if (!changeSubOption)
                {
                    var optionSelectElement = HideWebBrowser.Document.GetElementById(Controls.Branches.BranchesStateSelect);
                    // The state index runs from 1 to Children.Count - 1: with four children,
                    // states 1 to 3 are read, and index 4 moves on to the next branch type with
                    // both flags cleared and the state back at 1.
                    if (branchesStateIndex > (optionSelectElement.Children.Count - 1))
                    {
                        branchesTypeIndex++;
                        branchesStateIndex = 1;
                        changeOption = false;
                        changeSubOption = false;
                        // The recursive call clicks the next branch type at once, inside the same
                        // page-load event.
                        PerformBranchesOrEstablishments();
                        return;
                    }
                    optionSelectElement.Children[branchesStateIndex].SetAttribute("selected", "true");
                    // Setting selected alone does not notify the page; invoking onchange runs its
                    // handler, and the results are read on a later call.
                    optionSelectElement.InvokeMember("onchange");
                    Wait(1);
                    changeSubOption = true;
                }
                else
                {
                    var element = HideWebBrowser.Document.GetElementById(Controls.Branches.BranchesStateSelect);
                    // The state name is the option text at the current index, read before the
                    // index advances.
                    var optionState = element?.Children[branchesStateIndex]?.InnerText?.Trim();
                    GetBranchesOrEstablishments(optionState);
                    branchesStateIndex++;
                    changeSubOption = false;
                    // Recursing selects the next state right away, so each reading call also
                    // starts the next selection.
                    PerformBranchesOrEstablishments();
                }
            }
            catch (Exception ex) { throw new Exception("PerformBranchesOrEstablishments: " + ex.Message); }
        }
        /// <summary>
        /// Stores the rows of the branch table for the selected type and the given state name,
        /// saving branches that were not found or whose stored status differs.
        /// </summary>
        private void GetBranchesOrEstablishments(string State)
        {
            try
            {
                var hasError = HideWebBrowser.Document.GetElementById(Controls.Branches.ResultSpan)?.InnerText?.Trim() ?? string.Empty;
                // Any text in the error span means there are no results for this pair, and nothing
                // is read.
                if (!string.IsNullOrEmpty(hasError)) { return; }
                var table = HideWebBrowser.Document.GetElementById(Controls.Branches.BranchesTable)?.GetElementsByTagName("tr");
                if (table == null || table.Count == 0) { return; }
                foreach (HtmlElement row in table)
                {
                    // Skips the header row, whose first cell reads No.
                    if (row.Children[0].InnerText.Trim() == "No") { continue; }
                    // The first cell is the branch number: "12" gives 12, while non-numeric text
                    // throws FormatException, which stops the table at that row and ends the step
                    // with an error.
                    var branchesNumber = Convert.ToInt32(row.Children[0]?.InnerText?.Trim() ?? "0");
                    string branchesType = branchesTypeIndex == 0 ? "Abierta" : "Cerrada";
                    var branch = sucursalEstablecimientoBAL.GetEntityObjectByNumberAndStatus(branchesNumber, branchesType);
                    // A branch found with a matching status is left as it is; otherwise a new
                    // object is saved with the found Id, or 0 when none was found.
                    if (branch == null || branch.Estatus != branchesType)
                    {
                        int id = branch?.Id ?? 0;
                        branch = new CLS_SucursalEstablecimiento_Info
                        {
                            Id = id,
                            Estatus = branchesType,
                            EntidadFederativa = State,
                            No = branchesNumber,
                            Municipio = row.Children[1]?.InnerText?.Trim(),
                            Localidad = row.Children[2]?.InnerText?.Trim(),
                            Colonia = row.Children[3]?.InnerText?.Trim(),
                            Vialidad = row.Children[4]?.InnerText?.Trim(),
                            CodigoPostal = row.Children[5]?.InnerText?.Trim()
                        };
                        sucursalEstablecimientoBAL.Save(branch);
                    }
                }
            }
            catch (Exception ex) { throw new Exception("GetBranchesOrEstablishments: " + ex.Message); }
        }
        /// <summary>
        /// Iterates over the tax-profile select in two phases per option: choose it and fire
        /// onchange, then on the following page load read regimes, activities and obligations for
        /// it. Only the option text Historica switches the readers to the historical column layout.
        /// </summary>
        private void PerformTaxProfile()
        {
            try
            {
                if (!changeOption)
                {
                    var optionSelectElement = HideWebBrowser.Document.GetElementById(Controls.TaxProfile.FiscalOptionSelect);
                    // With taxProfileIndex starting at 1 and a select of three children, options 1
                    // and 2 are read and index 3 ends the step.
                    if (taxProfileIndex > (optionSelectElement.Children.Count - 1))
                    {
                        CurrentStep = CLS_SATInformacionFiscal.Steps.OnComplementaryData;
                        HideWebBrowser.Navigate(Links.ComplementaryDataPage);
                        return;
                    }
                    optionSelectElement.Children[taxProfileIndex].SetAttribute("selected", "true");
                    optionSelectElement.InvokeMember("onchange");
                    changeOption = true;
                }
                else
                {
                    // The option text at the same index is read again after the page load and
                    // passed to each reader for the Historica comparison.
                    var optionState = HideWebBrowser.Document.GetElementById(Controls.TaxProfile.FiscalOptionSelect)?.Children[taxProfileIndex]?.InnerText?.Trim();
                    GetRegimenes(optionState);
                    GetActividadesEconomicas(optionState);
                    GetObligaciones(optionState);
                    taxProfileIndex++;
                    changeOption = false;
                    // Recursion selects the next option at once, with changeOption already false.
                    PerformTaxProfile();
                }
            }
            catch (Exception ex) { throw new Exception("PerformTaxProfile: " + ex.Message); }
        }
        /// <summary>
        /// Records the regimes listed for the chosen option, keyed by name and start date. On the
        /// historical view a stored regime with no end date gains one; a regime not yet stored is
        /// saved with an end date on the historical view and DateTime.MinValue otherwise.
        /// </summary>
        private void GetRegimenes(string option)
        {
            try
            {
                // If the table is missing, table is null and the method returns without reading
                // rows, as GetObligaciones does.
                var table = HideWebBrowser.Document.GetElementById(Controls.TaxProfile.RegimesTable)?.GetElementsByTagName("tr");
                if (table == null || table.Count == 0) { return; }
                foreach (HtmlElement row in table)
                {
                    // Skips the header row titled Regímenes.
                    if (row.Children[0].InnerText.Trim() == "Regímenes") { continue; }
                    var regimenNombre = row.Children[0]?.InnerText?.Trim();
                    // Start dates use day/month/year and end dates year-month-day: a row with
                    // "01/02/2019" and "2021-06-30" gives a start of 1 Feb 2019 and an end of 30
                    // Jun 2021. Any other format throws and ends the step.
                    var fechaAlta = DateTime.ParseExact(row.Children[1]?.InnerText?.Trim(), "dd/MM/yyyy", CultureInfo.InvariantCulture);
                    var regimen = regimenBAL.GetEntityObjectByRegimenAndEntryDate(regimenNombre, fechaAlta);
                    if(regimen != null)
                    {
                        // DateTime.MinValue marks a missing end date, so an end date already
                        // stored is never overwritten.
                        if(regimen.FechaBaja == DateTime.MinValue && option == "Historica")
                        {
                            regimen.FechaBaja = DateTime.ParseExact(row.Children[2]?.InnerText?.Trim(), "yyyy-MM-dd", CultureInfo.InvariantCulture);
                            regimenBAL.Save(regimen);
                        }
                    }
                    else
                    {
                        regimen = new CLS_Regimen_Info
                        {
                            Regimen = regimenNombre,
                            FechaAlta = fechaAlta,
                            FechaBaja = option == "Historica" ? DateTime.ParseExact(row.Children[2]?.InnerText?.Trim(), "yyyy-MM-dd", CultureInfo.InvariantCulture) : DateTime.MinValue
                        };
                        regimenBAL.Save(regimen);
                    }
                }
            }
            catch (Exception ex) { throw new Exception("GetRegimenes: " + ex.Message); }
        }
        /// <summary>
        /// Follows the same pattern as GetRegimenes for economic activities and also stores a
        /// whole-number percentage on new records; an existing activity only ever gains an end
        /// date.
        /// </summary>
        private void GetActividadesEconomicas(string option)
        {
            try
            {
                var table = HideWebBrowser.Document.GetElementById(Controls.TaxProfile.EconomicActivitiesTable)?.GetElementsByTagName("tr");
                if (table == null || table.Count == 0) { return; }
                foreach (HtmlElement row in table)
                {
                    // Skips the header row titled Actividades económicas.
                    if (row.Children[0].InnerText.Trim() == "Actividades económicas") { continue; }
                    var actividad = row.Children[0]?.InnerText?.Trim();
                    var fechaAlta = DateTime.ParseExact(row.Children[1]?.InnerText?.Trim(), "dd/MM/yyyy", CultureInfo.InvariantCulture);
                    var actividadEconomica = actividadEconomicaBAL.GetEntityObjectByEconomicActivityAndEntryDate(actividad, fechaAlta);
                    if(actividadEconomica != null)
                    {
                        if(actividadEconomica.FechaBaja == DateTime.MinValue && option == "Historica")
                        {
                            // For an existing activity the end date is read from column 2, as for
                            // a new one, and the percentage comes from column 3 on the historical
                            // view or column 2 otherwise.
                            actividadEconomica.FechaBaja = DateTime.ParseExact(row.Children[2]?.InnerText?.Trim(), "yyyy-MM-dd", CultureInfo.InvariantCulture);
                            actividadEconomicaBAL.Save(actividadEconomica);
                        }
                    }
                    else
                    {
                        // Convert.ToInt32 needs an integer string, so "40" gives 40, while "40.5"
                        // or "40%" throws FormatException.
                        actividadEconomica = new CLS_ActividadEconomica_Info
                        {
                            Actividad = actividad,
                            FechaAlta = fechaAlta,
                            FechaBaja = option == "Historica" ? DateTime.ParseExact(row.Children[2]?.InnerText?.Trim(), "yyyy-MM-dd", CultureInfo.InvariantCulture) : DateTime.MinValue,
                            Porcentaje = option == "Historica" ? Convert.ToInt32(row.Children[3]?.InnerText?.Trim()) : Convert.ToInt32(row.Children[2]?.InnerText?.Trim())
                        };
                        actividadEconomicaBAL.Save(actividadEconomica);
                    }
                }
            }
            catch (Exception ex) { throw new Exception("GetActividadesEconomicas: " + ex.Message); }
        }
        /// <summary>
        /// Follows the same pattern for obligations, whose table is wider: name at 0, Motivo at 1,
        /// Fundamento at 2 and start date at 3. On the historical view the end date is at 4 and the
        /// period at 5; otherwise the period is at 4.
        /// </summary>
        private void GetObligaciones(string option)
        {
            try
            {
                var table = HideWebBrowser.Document.GetElementById(Controls.TaxProfile.ObligationsTable)?.GetElementsByTagName("tr");
                Wait(2);
                if (table == null || table.Count == 0) { return; }
                foreach (HtmlElement row in table)
                {
                    // Skips the header row titled Obligaciones.
                    if (row.Children[0].InnerText.Trim() == "Obligaciones") { continue; }
                    var nombreObligacion = row.Children[0]?.InnerText?.Trim();
                    // The start date comes from column 3 here, not column 1 as in the other
                    // tables.
                    var fechaAlta = DateTime.ParseExact(row.Children[3]?.InnerText?.Trim(), "dd/MM/yyyy", CultureInfo.InvariantCulture);
                    var obligacion = obligacionBAL.GetEntityObjectByObligationAndEntryDate(nombreObligacion, fechaAlta);                  
                    if(obligacion != null)
                    {
                        if(obligacion.FechaBaja == DateTime.MinValue && option == "Historica")
                        {
                            obligacion.FechaBaja = DateTime.ParseExact(row.Children[4]?.InnerText?.Trim(), "yyyy-MM-dd", CultureInfo.InvariantCulture);
                            obligacionBAL.Save(obligacion);
                        }
                    }
                    else
                    {
                        obligacion = new CLS_Obligacion_Info
                        {
                            Obligacion = nombreObligacion,
                            Motivo = row.Children[1]?.InnerText?.Trim(),
                            Fundamento = row.Children[2]?.InnerText?.Trim(),
                            FechaAlta = fechaAlta,
                            FechaBaja = option == "Historica" ? DateTime.ParseExact(row.Children[4]?.InnerText?.Trim(), "yyyy-MM-dd", CultureInfo.InvariantCulture) : DateTime.MinValue,
                            PeriodoCumplimiento = option == "Historica" ? row.Children[5]?.InnerText?.Trim() : row.Children[4]?.InnerText?.Trim()
                        };
                        obligacionBAL.Save(obligacion);
                    }
                }
            }
            catch (Exception ex) { throw new Exception("GetObligaciones: " + ex.Message); }
        }
        /// <summary>
        /// Runs the same two-phase loop as PerformTaxProfile over the complementary-data select,
        /// reading one attribute table per option. After the last option it sets Logout and loads
        /// the identification page, and that page's completion ends the run.
        /// </summary>
        private void PerformComplementaryData()
        {
            try
            {
                if (!changeOption)
                {
                    var optionSelectElement = HideWebBrowser.Document.GetElementById(Controls.ComplementaryData.ComplementaryOptionSelect);
                    if (complementaryDataIndex > (optionSelectElement.Children.Count - 1))
                    {
                        CurrentStep = CLS_SATInformacionFiscal.Steps.Logout;
                        // This page is not read; its completion only triggers the Logout step.
                        HideWebBrowser.Navigate(Links.IdentificationDataPage);
                        return;
                    }
                    optionSelectElement.Children[complementaryDataIndex].SetAttribute("selected", "true");
                    optionSelectElement.InvokeMember("onchange");
                    changeOption = true;
                }
                else
                {
                    // The option text at the current index, read after the page load, tells
                    // GetComplementarias whether the historical layout applies.
                    var optionState = HideWebBrowser.Document.GetElementById(Controls.ComplementaryData.ComplementaryOptionSelect)?.Children[complementaryDataIndex]?.InnerText?.Trim();
                    GetComplementarias(optionState);
                    complementaryDataIndex++;
                    changeOption = false;
                    PerformComplementaryData();
                }
            }
            catch (Exception ex) { throw new Exception("PerformTaxProfile: " + ex.Message); }
        }
        /// <summary>
        /// Records additional taxpayer attributes keyed by name and start date, with the same
        /// end-date rules as GetRegimenes.
        /// </summary>
        private void GetComplementarias(string option)
        {
            try
            {
                var table = HideWebBrowser.Document.GetElementById(Controls.ComplementaryData.ComplementaryTable)?.GetElementsByTagName("tr");
                if (table == null || table.Count == 0) { return; }
                foreach (HtmlElement row in table)
                {
                    // Skips the header row titled Atributos adicionales del Contribuyente.
                    if (row.Children[0].InnerText.Trim() == "Atributos adicionales del Contribuyente") { continue; }
                    var atributoAdicional = row.Children[0]?.InnerText?.Trim();
                    var fechaAlta = DateTime.ParseExact(row.Children[1]?.InnerText?.Trim(), "dd/MM/yyyy", CultureInfo.InvariantCulture);
                    var informacionComplementaria = informacionComplementariaBAL.GetEntityObjectByAdditionalAttributeAndEntryDate(atributoAdicional, fechaAlta);
                    if(informacionComplementaria != null)
                    {
                        if (informacionComplementaria.FechaBaja == DateTime.MinValue && option == "Historica")
                        {
                            informacionComplementaria.FechaBaja = DateTime.ParseExact(row.Children[2]?.InnerText?.Trim(), "yyyy-MM-dd", CultureInfo.InvariantCulture);
                            informacionComplementariaBAL.Save(informacionComplementaria);
                        }
                    }
                    else
                    {
                        informacionComplementaria = new CLS_InformacionComplementaria_Info
                        {
                            AtributoAdicional = atributoAdicional,
                            FechaAlta = fechaAlta,
                            FechaBaja = option == "Historica" ? DateTime.ParseExact(row.Children[2]?.InnerText?.Trim(), "yyyy-MM-dd", CultureInfo.InvariantCulture) : DateTime.MinValue
                        };
                        informacionComplementariaBAL.Save(informacionComplementaria);
                    }                    
                }
            }
            catch (Exception ex) { throw new Exception("GetComplementarias: " + ex.Message); }
        }
        /// <summary>
        /// Ends the run by disposing the hidden browser and reporting completion through
        /// ProcessFinished; it is also the exit when the identification or fiscal-location page has
        /// no inputs.
        /// </summary>
        private void PerformLogOut()
        {
            HideWebBrowser.Dispose();
            ProcessFinished();
        }
        #endregion
        #region Overrides
        /// <summary>
        /// Drives the scrape: each completed page load runs the method for CurrentStep, and that
        /// method sets the step for the next load.
        /// </summary>
        protected override void SATWebBrowser_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            try
            {
                if (HideWebBrowser.Document == null) { return; }
                // Ignores loads that are not finished or whose URL path differs from the browser's
                // own, such as frame documents completing, so each step runs for the top-level
                // page.
                if (HideWebBrowser.ReadyState != WebBrowserReadyState.Complete || e.Url.AbsolutePath != (sender as WebBrowser).Url.AbsolutePath) { return; }
                // Exceptions from any step reach the catch below with their method prefixes
                // chained, for example "SATWebBrowser_DocumentCompleted: PerformFiscalLocation:
                // <message>", and go to ProcessError instead of escaping the event.
                switch (CurrentStep)
                {
                    case CLS_SATInformacionFiscal.Steps.Login: PerformLogin(); break;
                    // The login result page is checked first, and identification is read only when
                    // no error message was found there.
                    case CLS_SATInformacionFiscal.Steps.OnIdentification: if (!CheckForLoginError()) { PerformIdentification(); } break;
                    case CLS_SATInformacionFiscal.Steps.OnFiscalLocation: PerformFiscalLocation(); break;
                    case CLS_SATInformacionFiscal.Steps.OnBranchesOrEstablishments:
                        PerformBranchesOrEstablishments();
                        break;
                    case CLS_SATInformacionFiscal.Steps.OnTaxProfile:
                        PerformTaxProfile();
                        break;
                    case CLS_SATInformacionFiscal.Steps.OnComplementaryData:
                        PerformComplementaryData();
                        break;
                    case CLS_SATInformacionFiscal.Steps.Logout: PerformLogOut(); break;
                }
            }
            catch(Exception ex) { ProcessError($"SATWebBrowser_DocumentCompleted: {ex.Message}"); }
        }
        #endregion
        #region Page Elements
        /// <summary>
        /// Element ids and names the steps look up on each page; GetElementById returns null for an
        /// id the page lacks, so these must match the portal markup.
        /// </summary>
        public struct Controls
        {
            /// <summary>
            /// Holds the RFC and password inputs and the form submitted by PerformLogin;
            /// LabelResult is matched as text inside td markup by CheckForLoginError, not as an id.
            /// </summary>
            public struct Login
            {
                #region Elements
                public const string RFCInput = "Ecom_User_ID";
                public const string PasswordInput = "Ecom_Password";
                public const string FormLogin = "login";
                #endregion
                #region Spans
                public const string LabelResult = "SAT_PSEDITBOXLABEL";
                #endregion
            }
            /// <summary>
            /// Names matched with GetElementsByName; the ubicacionForm names are read by
            /// PerformFiscalLocation, not by the identification step.
            /// </summary>
            public struct Identification
            {
                #region Elements
                public const string RFCInput = "idcForm:_id17";
                public const string RazonSocialInput = "idcForm:_id20";
                public const string FechaConstitucion = "idcForm:_id30";
                public const string SituacionInput = "idcForm:_id9";
                public const string DetalleSituacionInput = "idcForm:_id11";
                public const string FechaSituacionInput = "idcForm:_id13";
                public const string EstatusDomicilioInput = "ubicacionForm:_id3";
                public const string EstatusContribuyenteDomicilioInput = "ubicacionForm:_id5";
                public const string FechaAltaDomicilioInput = "ubicacionForm:_id8";
                public const string ADInput = "ubicacionForm:_id10";
                public const string NombreEntidadFederativaInput = "ubicacionForm:_id13";
                public const string NombreMunicipioInput = "ubicacionForm:_id15";
                public const string NombreLocalidadInput = "ubicacionForm:_id18";
                public const string NombreColoniaInput = "ubicacionForm:_id20";
                public const string NombreVialidad = "ubicacionForm:_id23";
                public const string NumeroExteriorInput = "ubicacionForm:_id25";
                public const string NumeroInteriorInput = "ubicacionForm:_id27";
                public const string EntreCalleInput = "ubicacionForm:_id30";
                public const string YCalleInput = "ubicacionForm:_id32";
                public const string TipoVialidadInput = "ubicacionForm:_id35";
                public const string CodigoPostalInput = "ubicacionForm:_id37";
                public const string TipoInmuebleInput = "ubicacionForm:_id40";
                public const string TelFijoInput = "ubicacionForm:_id42";
                public const string TelMovilInput = "ubicacionForm:_id45";
                public const string CorreoInput = "ubicacionForm:_id47";
                public const string ReferenciasInput = "ubicacionForm:_id50";
                #endregion
            }
            /// <summary>
            /// BranchesTypeInput names the radio inputs clicked for each branch type; the select,
            /// the error span and the table are looked up by id.
            /// </summary>
            public struct Branches
            {
                #region Elements
                public const string BranchesTypeInput = "sucursalesForm:opcionTipoSucursal";
                public const string BranchesStateSelect = "sucursalesForm:opcionEntidad";
                #endregion
                #region Spans
                public const string ResultSpan = "sucursalesForm:mensajeError";
                public const string BranchesTable = "sucursalesForm:tablaSucursales";
                #endregion
            }
            /// <summary>
            /// The select drives the option loop, and the three tables are read for every option.
            /// </summary>
            public struct TaxProfile
            {
                public const string FiscalOptionSelect = "fiscalForm:opcionInfo";
                public const string RegimesTable = "fiscalForm:tablaRegimenes";
                public const string EconomicActivitiesTable = "fiscalForm:tablaActividades";
                public const string ObligationsTable = "fiscalForm:tablaObligaciones";
            }
            /// <summary>
            /// The select drives the complementary option loop, and its single table is read for
            /// every option.
            /// </summary>
            public struct ComplementaryData
            {
                public const string ComplementaryOptionSelect = "complementariaForm:opcionInfo";
                public const string ComplementaryTable = "complementariaForm:tablaPadrones";
            }
        }
        #endregion
        #region Page Links
        /// <summary>
        /// Pages loaded in step order; IdentificationDataPage serves only as the final navigation
        /// that triggers the Logout step.
        /// </summary>
        public struct Links
        {
            public const string LoginPage = "https://aplicaciones.sat.gob.mx/IdcSAT/";
            public const string IdentificationDataPage = "https://aplicaciones.sat.gob.mx/IdcSAT/ConsultaIDC";
            public const string FiscalLocationPage = "https://aplicaciones.sat.gob.mx/IdcSAT/ubicacionFiscal.faces";
            public const string BranchesOrEstablishmentsPage = "https://aplicaciones.sat.gob.mx/IdcSAT/sucursales.faces";
            public const string TaxProfilePage = "https://aplicaciones.sat.gob.mx/IdcSAT/fiscal.faces";
            public const string ComplementaryDataPage = "https://aplicaciones.sat.gob.mx/IdcSAT/complementaria.faces";
        }
        #endregion
    }
}

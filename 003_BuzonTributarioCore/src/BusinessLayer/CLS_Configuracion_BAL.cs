/*
 * Wraps the data-access object for the single general-configuration record and describes the eBook
 * book that stores it. GetBookStructure pairs a CLS_BookInfo with a template whose fields come
 * from GetTemplateFields, named after the CLS_Configuracion_Info field names. GetDefaultObject and
 * Save pass through to the DAL built in the constructor, and Save chooses insert or update by the
 * record's Id. GetBookStructure, GetDefaultObject and Save rethrow any failure as a plain
 * Exception whose message starts with the method name.
 */
using System;
using BuzonTributarioCore.DataLayer;
using BuzonTributarioCore.EntityObjects;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects;

namespace BuzonTributarioCore.BusinessLayer
{
    /// <summary>
    /// General configuration of the module (one record): warning days, legal representative, CIEC
    /// password and the validation periods of contacts and branches.
    /// </summary>
    public class CLS_Configuracion_BAL
    {
        /// <summary>
        /// Created once in the constructor; every read and write of the record goes through it.
        /// </summary>
        private CLS_Configuracion_DAL configuracionDAL;
        /// <summary>
        /// Setting this after construction does not affect configuracionDAL, which keeps the string
        /// given to the constructor.
        /// </summary>
        public string ConnectionString { get; set; }
        public const string TemplateVersion = "1.0.0.0";
        /// <summary>
        /// Taken from the DAL's constant, so both layers refer to the same book name.
        /// </summary>
        public const string BookName = CLS_Configuracion_DAL.BookName;

        /// <summary>
        /// The parameterless form uses the system-wide connection string.
        /// </summary>
        public CLS_Configuracion_BAL() : this(LORVAVEX.EVRERA.GLOBAL.CONFIG.SystemConnectionString)
        {
        }

        public CLS_Configuracion_BAL(string connectionString)
        {
            ConnectionString = connectionString;
            configuracionDAL = new CLS_Configuracion_DAL(connectionString);
        }

        #region book

        public CLS_BookStructure GetBookStructure(string AssemblyName)
        {
            try
            {
                var book = new CLS_BookInfo
                {
                    Name = BookName,
                    Description = "Almacena la configuración general del buzón tributario.",
                    Status = CLS_BookInfo.eStatus.Activo
                };

                var template = new CLS_Template
                {
                    Version = TemplateVersion,
                    Description = BookName,
                    Fields = GetTemplateFields()
                };

                return new CLS_BookStructure(AssemblyName, book, "Book", template);
            }
            catch (Exception ex)
            {
                // Only the original message survives, prefixed with the method name; the original
                // exception type is not kept.
                throw new Exception(string.Format("GetBookStructure: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Header fields stacked in one column: Coord_Y grows by 20 from 26 and TabIndex by 4 from 4. The
        /// periods hold the months of CLS_Configuracion_Info.TimePeriod (0 = validating once is enough).
        /// </summary>
        public CLS_Template_Field_Collection GetTemplateFields()
        {
            var fields = new CLS_Template_Field_Collection();
            // fields.Count is read before the add, so the n-th call (counting from 0) gets Coord_Y
            // 26+20n and TabIndex 4+4n; the third call, ClaveCIEC, gets Coord_Y 66 and TabIndex
            // 12. NUMERO fields keep Length 0.
            void Add(string fieldType, string fieldName, string description, int length = 0) => fields.Add(new CLS_Template_Fields
            {
                SectionType = 'E', FieldType = fieldType, FieldName = fieldName, Description = description, Length = length,
                Coord_X = 5, Coord_Y = 26 + 20 * fields.Count, Width = 112, TabIndex = 4 + 4 * fields.Count, ActualizaChecka = true
            });

            // The order of these calls sets both the on-screen order and the tab order.
            Add("NUMERO", CLS_Configuracion_Info.FieldNames.DiasParaAviso, "Días para aviso");
            Add("TEXTO", CLS_Configuracion_Info.FieldNames.RepresentanteLegal, "Representante legal", 500);
            Add("TEXTO", CLS_Configuracion_Info.FieldNames.ClaveCIEC, "Clave CIEC", 200);
            Add("NUMERO", CLS_Configuracion_Info.FieldNames.PeriodoValidacionContactos, "Periodo de validación de contactos (meses)");
            Add("NUMERO", CLS_Configuracion_Info.FieldNames.PeriodoValidacionSucursales, "Periodo de validación de sucursales (meses)");
            return fields;
        }

        #endregion

        #region metodos

        /// <summary>
        /// The configuration record, or null when none was captured.
        /// </summary>
        public CLS_Configuracion_Info GetDefaultObject()
        {
            try
            {
                return configuracionDAL.GetDefaultObject();
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("GetDefaultObject: {0}", ex.Message));
            }
        }

        public int Save(CLS_Configuracion_Info configuracionInfo)
        {
            try
            {
                // Checked before Id is read, so a null argument gets this message instead of a
                // null-reference error.
                if (configuracionInfo == null)
                    throw new Exception("No recibí el parámetro correcto para guardar los datos.");

                // Id 0 marks a record not yet stored; the DAL's insert result is returned as the
                // new Id.
                if (configuracionInfo.Id == 0)
                    return configuracionDAL.Insert(configuracionInfo);

                // The update result is not used; the caller gets back the Id it passed in.
                configuracionDAL.Update(configuracionInfo);
                return configuracionInfo.Id;
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("Save: {0}", ex.Message));
            }
        }

        #endregion
    }
}

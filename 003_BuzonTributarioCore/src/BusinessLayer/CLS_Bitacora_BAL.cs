/*
 * Builds a data-layer object from the connection string, defines the run-log book with a
 * five-field template, and passes saves and lookups through to the data layer. Save rejects a null
 * record before touching it. Each method rethrows a failure as a plain Exception with the method
 * name prefixed to the message and no inner exception.
 */
using System;
using BuzonTributarioCore.DataLayer;
using BuzonTributarioCore.EntityObjects;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects;

namespace BuzonTributarioCore.BusinessLayer
{
    /// <summary>
    /// Sync run log: each SAT process writes a row when it starts and completes it when it ends.
    /// </summary>
    public class CLS_Bitacora_BAL
    {
        /// <summary>
        /// Built once in the constructor. Later changes to ConnectionString do not reach it.
        /// </summary>
        private CLS_Bitacora_DAL bitacoraDAL;
        public string ConnectionString { get; set; }
        public const string TemplateVersion = "1.0.0.0";
        public const string BookName = CLS_Bitacora_DAL.BookName;

        public CLS_Bitacora_BAL() : this(LORVAVEX.EVRERA.GLOBAL.CONFIG.SystemConnectionString)
        {
        }

        public CLS_Bitacora_BAL(string connectionString)
        {
            ConnectionString = connectionString;
            bitacoraDAL = new CLS_Bitacora_DAL(connectionString);
        }

        #region book

        public CLS_BookStructure GetBookStructure(string AssemblyName)
        {
            try
            {
                // Pairs an active book record with a template stamped with TemplateVersion and the
                // fields below.
                var book = new CLS_BookInfo
                {
                    Name = BookName,
                    Description = "Almacena la bitácora de ejecución de los procesos de sincronización.",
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
                throw new Exception(string.Format("GetBookStructure: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Header fields stacked in one column: Coord_Y grows by 20 from 26 and TabIndex by 4 from 4.
        /// </summary>
        public CLS_Template_Field_Collection GetTemplateFields()
        {
            var fields = new CLS_Template_Field_Collection();
            // The local helper reads fields.Count before adding, so each field's position depends
            // on how many were added before it. For example, Observation is fifth (Count 4) and
            // gets Coord_Y 26 + 80 = 106 and TabIndex 4 + 16 = 20. Reordering the calls reorders
            // the layout.
            void Add(string fieldType, string fieldName, string description, int length = 0) => fields.Add(new CLS_Template_Fields
            {
                SectionType = 'E', FieldType = fieldType, FieldName = fieldName, Description = description, Length = length,
                Coord_X = 5, Coord_Y = 26 + 20 * fields.Count, Width = 112, TabIndex = 4 + 4 * fields.Count, ActualizaChecka = true
            });

            Add("FECHA", CLS_Bitacora_Info.FieldNames.InitialDate, "Fecha de inicio");
            Add("FECHA", CLS_Bitacora_Info.FieldNames.EndDate, "Fecha de término");
            Add("NUMERO", CLS_Bitacora_Info.FieldNames.OkExecuted, "Ejecutado correctamente");
            Add("NUMERO", CLS_Bitacora_Info.FieldNames.SyncProcess, "Proceso");
            // The only field with a length, 4000. The rest pass the default 0.
            Add("TEXTO", CLS_Bitacora_Info.FieldNames.Observation, "Observación", 4000);
            return fields;
        }

        #endregion

        #region metodos

        /// <summary>
        /// Id 0 inserts the row and returns its new Id; any other Id updates that row and returns it.
        /// </summary>
        public int Save(CLS_Bitacora_Info bitacoraInfo)
        {
            try
            {
                // Checked first, so a null record gives a readable message instead of a null
                // reference error. The catch below turns it into "Save: " followed by this text.
                if (bitacoraInfo == null)
                    throw new Exception("No recibí el parámetro correcto para guardar los datos.");

                // Inserts and returns the data layer's result, but bitacoraInfo.Id is left
                // unchanged. A run that later completes its row must keep the returned Id, or its
                // second Save inserts a new row.
                if (bitacoraInfo.Id == 0)
                    return bitacoraDAL.Insert(bitacoraInfo);

                bitacoraDAL.Update(bitacoraInfo);
                return bitacoraInfo.Id;
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("Save: {0}", ex.Message));
            }
        }

        public CLS_Bitacora_Info GetLastSucessOrDefaultRecordByProcessType(CLS_Bitacora_Info.SyncProcessType syncProcess)
        {
            try
            {
                // Passes the process type to the data layer and returns its record unchanged.
                return bitacoraDAL.GetLastSucessOrDefaultRecordByProcessType(syncProcess);
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("GetLastSucessOrDefaultRecordByProcessType: {0}", ex.Message));
            }
        }

        #endregion
    }
}

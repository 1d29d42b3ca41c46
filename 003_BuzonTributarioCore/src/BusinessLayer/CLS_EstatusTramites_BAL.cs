using System;
using BuzonTributarioCore.DataLayer;
using BuzonTributarioCore.EntityObjects;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects;
using static LORVAVEX.EVRERA.GLOBAL;

namespace BuzonTributarioCore.BusinessLayer
{
    /// <summary>
    /// Catalog of the statuses a refund or compensation request goes through (the details of a request keep the
    /// previous status by its Id).
    /// </summary>
    public class CLS_EstatusTramites_BAL
    {
        private readonly CLS_EstatusTramites_DAL estatusDAL;
        public const string TemplateVersion = "1.0.0.0";
        public const string BookName = CLS_EstatusTramites_DAL.BookName;
        public string ConnectionString { get; set; }

        /// <summary>
        /// The statuses the requests and the IVA semaphore work with.
        /// </summary>
        private static readonly string[] _defaultStatuses =
        {
            "En Revisión", "Requerido", "Requerida", "Autorizado", "Autorizada", "Autorizada Total", "En Proceso de Pago", "Pagada",
            "Negado", "Negada", "Rechazada", "Desistido", "Desistida"
        };

        public CLS_EstatusTramites_BAL() : this(CONFIG.SystemConnectionString)
        {
        }

        public CLS_EstatusTramites_BAL(string connectionString)
        {
            ConnectionString = connectionString;
            estatusDAL = new CLS_EstatusTramites_DAL(connectionString);
        }

        public CLS_BookStructure GetBookStructure(string AssemblyName)
        {
            try
            {
                var book = new CLS_BookInfo
                {
                    Name = BookName,
                    Description = "Catálogo de estatus de los tramites de devolución y compensación.",
                    Status = CLS_BookInfo.eStatus.Active
                };
                var fields = new CLS_Template_Field_Collection
                {
                    new CLS_Template_Fields { SectionType = 'E', FieldType = "TEXTO", FieldName = CLS_EstatusTramites_Info.FieldNames.Clave, Description = "Clave", Coord_X = 5, Coord_Y = 26, Width = 112, TabIndex = 4, Length = 10, ActualizaChecka = true },
                    new CLS_Template_Fields { SectionType = 'E', FieldType = "TEXTO", FieldName = CLS_EstatusTramites_Info.FieldNames.Nombre, Description = "Nombre", Coord_X = 5, Coord_Y = 46, Width = 112, TabIndex = 8, Length = 200, ActualizaChecka = true }
                };
                var template = new CLS_Template { Version = TemplateVersion, Description = BookName, Fields = fields };
                return new CLS_BookStructure(AssemblyName, book, "Book", template);
            }
            catch (Exception ex)
            {
                throw new Exception("GetBookStructure: " + ex.Message);
            }
        }

        /// <summary>
        /// Adds the status with the next key unless one with that name exists; returns its Id (0 for a blank name).
        /// </summary>
        public int InsertIfNotExists(string nombre)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(nombre))
                    return 0;

                var estatus = estatusDAL.GetEntityObjectByName(nombre.Trim());
                if (estatus != null)
                    return estatus.Id;

                return estatusDAL.Insert(new CLS_EstatusTramites_Info { Clave = estatusDAL.GetNextClave(), Nombre = nombre.Trim() });
            }
            catch (Exception ex)
            {
                throw new Exception("InsertIfNotExists: " + ex.Message);
            }
        }

        /// <summary>
        /// The live status with that name, or null.
        /// </summary>
        public CLS_EstatusTramites_Info GetEntityObjectByName(string nombre)
        {
            try
            {
                return estatusDAL.GetEntityObjectByName(nombre?.Trim());
            }
            catch (Exception ex)
            {
                throw new Exception("GetEntityObjectByName: " + ex.Message);
            }
        }

        /// <summary>
        /// Seeds the catalog with the default statuses; running it again adds nothing.
        /// </summary>
        public void FillDefaultDatabase()
        {
            try
            {
                foreach (var nombre in _defaultStatuses)
                    InsertIfNotExists(nombre);
            }
            catch (Exception ex)
            {
                throw new Exception("FillDefaultDatabase: " + ex.Message);
            }
        }
    }
}

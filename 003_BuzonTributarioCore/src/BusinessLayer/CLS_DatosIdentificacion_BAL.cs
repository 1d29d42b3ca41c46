/*
 * Wraps the data-access object for the taxpayer's identification and fiscal-address records and
 * describes the eBook book that stores them. GetBookStructure builds the book description and a
 * template from GetTemplateFields, which lays out twenty-six header fields from a table of name,
 * type, description and length. The lookup, list and save methods pass through to the DAL created
 * in the constructor, and Save inserts when Id is 0 and otherwise updates. Each public method
 * rethrows failures as a plain Exception whose message starts with the method name.
 */
using System;
using System.Collections.Generic;
using BuzonTributarioCore.DataLayer;
using BuzonTributarioCore.EntityObjects;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects;
using static LORVAVEX.EVRERA.GLOBAL;
using Fields = BuzonTributarioCore.EntityObjects.CLS_DatosIdentificacion_Info.FieldNames;

namespace BuzonTributarioCore.BusinessLayer
{
    /// <summary>
    /// Identification data and fiscal address of the taxpayer as the SAT shows them, one row per RFC and situation date.
    /// </summary>
    public class CLS_DatosIdentificacion_BAL
    {
        /// <summary>
        /// Built once in the constructor and never replaced, so it keeps the connection string it
        /// was given.
        /// </summary>
        private readonly CLS_DatosIdentificacion_DAL datosIdentificacionDAL;
        public const string TemplateVersion = "1.0.0.0";
        public const string BookName = CLS_DatosIdentificacion_DAL.BookName;
        /// <summary>
        /// Changing this later does not reach datosIdentificacionDAL.
        /// </summary>
        public string ConnectionString { get; set; }

        /// <summary>
        /// CONFIG comes in through the static using of GLOBAL; this form uses the system connection
        /// string.
        /// </summary>
        public CLS_DatosIdentificacion_BAL() : this(CONFIG.SystemConnectionString)
        {
        }

        public CLS_DatosIdentificacion_BAL(string connectionString)
        {
            ConnectionString = connectionString;
            datosIdentificacionDAL = new CLS_DatosIdentificacion_DAL(connectionString);
        }

        /// <summary>
        /// AssemblyName goes into the structure unchanged, and "Book" is passed as its third
        /// argument.
        /// </summary>
        public CLS_BookStructure GetBookStructure(string AssemblyName)
        {
            try
            {
                var book = new CLS_BookInfo
                {
                    Name = BookName,
                    Description = "Almacena los datos de identificación y el domicilio fiscal del contribuyente.",
                    Status = CLS_BookInfo.eStatus.Active
                };
                // The template description is the book name, and the version is the class
                // constant.
                var template = new CLS_Template { Version = TemplateVersion, Description = BookName, Fields = GetTemplateFields() };
                return new CLS_BookStructure(AssemblyName, book, "Book", template);
            }
            catch (Exception ex)
            {
                throw new Exception("GetBookStructure: " + ex.Message);
            }
        }

        /// <summary>
        /// Header fields stacked from Coord_Y 26 in steps of 20, TabIndex from 4 in steps of 4.
        /// </summary>
        private CLS_Template_Field_Collection GetTemplateFields()
        {
            // Each tuple becomes one field, and the row order sets the layout and tab order. Date
            // fields carry Length 0.
            var columns = new (string Name, string Type, string Description, int Length)[]
            {
                (Fields.RazonSocial, "TEXTO", "Denominacion o razon social", 500),
                (Fields.RFC, "TEXTO", "RFC", 20),
                (Fields.FechaConstitucion, "FECHA", "Fecha de constitucion", 0),
                (Fields.Situacion, "TEXTO", "Situacion", 200),
                (Fields.DetalleSituacion, "TEXTO", "Detalle de la situacion", 500),
                (Fields.FechaSituacion, "FECHA", "Fecha de la situacion", 0),
                (Fields.EstatusDomicilio, "TEXTO", "Estatus del domicilio", 200),
                (Fields.EstatusContribuyenteDomicilio, "TEXTO", "Estatus del contribuyente en el domicilio", 200),
                (Fields.FechaAltaDomicilio, "FECHA", "Fecha de alta del domicilio", 0),
                (Fields.AD, "TEXTO", "AD", 500),
                (Fields.NombreEntidadFederativa, "TEXTO", "Entidad federativa", 200),
                (Fields.NombreMunicipio, "TEXTO", "Municipio o delegacion", 200),
                (Fields.NombreLocalidad, "TEXTO", "Localidad", 200),
                (Fields.NombreColonia, "TEXTO", "Colonia", 200),
                (Fields.NombreVialidad, "TEXTO", "Nombre de la vialidad", 200),
                (Fields.NumeroExterior, "TEXTO", "Numero exterior", 50),
                (Fields.NumeroInterior, "TEXTO", "Numero interior", 50),
                (Fields.EntreCalle, "TEXTO", "Entre calle", 200),
                (Fields.YCalle, "TEXTO", "Y calle", 200),
                (Fields.TipoVialidad, "TEXTO", "Tipo de vialidad", 100),
                (Fields.CodigoPostal, "TEXTO", "Codigo postal", 10),
                (Fields.TipoInmueble, "TEXTO", "Tipo de inmueble", 100),
                (Fields.TelFijo, "TEXTO", "Telefono fijo", 50),
                (Fields.TelMovil, "TEXTO", "Telefono movil", 50),
                (Fields.Correo, "TEXTO", "Correo electronico", 200),
                (Fields.Referencias, "TEXTO", "Referencias adicionales", 1000)
            };
            var fields = new CLS_Template_Field_Collection();
            // For index i, Coord_Y is 26+20i and TabIndex is 4(i+1). The last entry, Referencias
            // at i=25, lands at Coord_Y 526 with TabIndex 104.
            for (int i = 0; i < columns.Length; i++)
                fields.Add(new CLS_Template_Fields
                {
                    SectionType = 'E',
                    FieldType = columns[i].Type,
                    FieldName = columns[i].Name,
                    Description = columns[i].Description,
                    Coord_X = 5,
                    Coord_Y = 26 + 20 * i,
                    Width = 112,
                    TabIndex = 4 * (i + 1),
                    Length = columns[i].Length,
                    ActualizaChecka = true
                });
            return fields;
        }

        /// <summary>
        /// The live record of that RFC and situation date, or null.
        /// </summary>
        public CLS_DatosIdentificacion_Info GetEntityObjectByRFCAndSituationDate(string RFC, DateTime FechaSituacion)
        {
            try
            {
                // RFC and situation date together pick the row, so one RFC can have several rows
                // with different situation dates.
                return datosIdentificacionDAL.GetEntityObjectByRFCAndSituationDate(RFC, FechaSituacion);
            }
            catch (Exception ex)
            {
                throw new Exception("GetEntityObjectByRFCAndSituationDate: " + ex.Message);
            }
        }

        /// <summary>
        /// Every live record; null when there is none.
        /// </summary>
        public List<CLS_DatosIdentificacion_Info> GetEntityObjects()
        {
            try
            {
                // The DAL result is returned as is, so callers must test for null before
                // iterating.
                return datosIdentificacionDAL.GetEntityObjects();
            }
            catch (Exception ex)
            {
                throw new Exception("GetEntityObjects: " + ex.Message);
            }
        }

        /// <summary>
        /// Inserts (Id 0) or updates the record; returns its Id.
        /// </summary>
        public int Save(CLS_DatosIdentificacion_Info datosIdentificacionInfo)
        {
            try
            {
                // Id 0 means the record is new; the Id the DAL insert returns is handed back.
                if (datosIdentificacionInfo.Id == 0)
                    return datosIdentificacionDAL.Insert(datosIdentificacionInfo);

                // On update the DAL result is ignored and the caller's Id is returned.
                datosIdentificacionDAL.Update(datosIdentificacionInfo);
                return datosIdentificacionInfo.Id;
            }
            catch (Exception ex)
            {
                throw new Exception("Save: " + ex.Message);
            }
        }
    }
}

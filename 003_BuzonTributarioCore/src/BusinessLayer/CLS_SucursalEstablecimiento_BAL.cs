/*
 * Business layer for the branches book. It supplies the book description and a ten-field header
 * template for setup. It passes lookups by branch number and status, full listings and saves to a
 * CLS_SucursalEstablecimiento_DAL created in the constructor. Save inserts when the Id is 0 and
 * otherwise updates, returning the row's Id either way, and every public method rethrows failures
 * as a new Exception whose message starts with its name.
 */
using System;
using System.Collections.Generic;
using BuzonTributarioCore.DataLayer;
using BuzonTributarioCore.EntityObjects;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects;
using static LORVAVEX.EVRERA.GLOBAL;
using Fields = BuzonTributarioCore.EntityObjects.CLS_SucursalEstablecimiento_Info.FieldNames;

namespace BuzonTributarioCore.BusinessLayer
{
    /// <summary>
    /// Branches and establishments registered with the SAT, one row per number and status ("Abierta"/"Cerrada").
    /// </summary>
    public class CLS_SucursalEstablecimiento_BAL
    {
        /// <summary>
        /// Fixed to the constructor's connection string; later changes to ConnectionString do not
        /// reach it.
        /// </summary>
        private readonly CLS_SucursalEstablecimiento_DAL sucursalDAL;
        public const string TemplateVersion = "1.0.0.0";
        /// <summary>
        /// Taken from the data layer so both layers use one book name.
        /// </summary>
        public const string BookName = CLS_SucursalEstablecimiento_DAL.BookName;
        public string ConnectionString { get; set; }

        /// <summary>
        /// Defaults to the system connection string from the global CONFIG.
        /// </summary>
        public CLS_SucursalEstablecimiento_BAL() : this(CONFIG.SystemConnectionString)
        {
        }

        public CLS_SucursalEstablecimiento_BAL(string connectionString)
        {
            ConnectionString = connectionString;
            sucursalDAL = new CLS_SucursalEstablecimiento_DAL(connectionString);
        }

        public CLS_BookStructure GetBookStructure(string AssemblyName)
        {
            try
            {
                var book = new CLS_BookInfo
                {
                    Name = BookName,
                    Description = "Almacena las sucursales y establecimientos registrados ante el SAT.",
                    Status = CLS_BookInfo.eStatus.Active
                };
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
            // The ten entries run from Estatus at Y 26 / TabIndex 4 to FechaValidacion (i = 9) at
            // Y 206 / TabIndex 40. No is a NUMERO field and FechaValidacion a FECHA field, both
            // with Length 0. The text lengths range from 10 for CodigoPostal to 500 for Vialidad.
            var columns = new (string Name, string Type, string Description, int Length)[]
            {
                (Fields.Estatus, "TEXTO", "Estatus", 50),
                (Fields.EntidadFederativa, "TEXTO", "Entidad federativa", 200),
                (Fields.No, "NUMERO", "Numero", 0),
                (Fields.Municipio, "TEXTO", "Municipio", 200),
                (Fields.Localidad, "TEXTO", "Localidad", 200),
                (Fields.Colonia, "TEXTO", "Colonia", 200),
                (Fields.Vialidad, "TEXTO", "Vialidad", 500),
                (Fields.CodigoPostal, "TEXTO", "Codigo postal", 10),
                (Fields.UsuarioValida, "TEXTO", "Usuario que valida", 100),
                (Fields.FechaValidacion, "FECHA", "Fecha de validacion", 0)
            };
            var fields = new CLS_Template_Field_Collection();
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
        /// The live branch with that number and status, or null.
        /// </summary>
        public CLS_SucursalEstablecimiento_Info GetEntityObjectByNumberAndStatus(int No, string Estatus)
        {
            try
            {
                // Number and status go to the DAL unchanged, so a branch number with both an open
                // and a closed row is told apart only by the Estatus text passed in.
                return sucursalDAL.GetEntityObjectByNumberAndStatus(No, Estatus);
            }
            catch (Exception ex)
            {
                throw new Exception("GetEntityObjectByNumberAndStatus: " + ex.Message);
            }
        }

        /// <summary>
        /// Every live branch; null when there is none.
        /// </summary>
        public List<CLS_SucursalEstablecimiento_Info> GetEntityObjects()
        {
            try
            {
                return sucursalDAL.GetEntityObjects();
            }
            catch (Exception ex)
            {
                throw new Exception("GetEntityObjects: " + ex.Message);
            }
        }

        /// <summary>
        /// Inserts (Id 0) or updates the branch; returns its Id.
        /// </summary>
        public int Save(CLS_SucursalEstablecimiento_Info sucursalInfo)
        {
            try
            {
                // Id 0 means a new branch. The Id from Insert is returned, and only a nonzero Id
                // on sucursalInfo makes a later Save update, so the caller should keep it. A null
                // sucursalInfo throws here and is reported as "Save: ...".
                if (sucursalInfo.Id == 0)
                    return sucursalDAL.Insert(sucursalInfo);

                sucursalDAL.Update(sucursalInfo);
                return sucursalInfo.Id;
            }
            catch (Exception ex)
            {
                throw new Exception("Save: " + ex.Message);
            }
        }
    }
}

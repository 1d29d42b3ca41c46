/*
 * Stores the taxpayer's additional attributes in an eBook. GetBookStructure supplies the book and
 * its three-field template, and the remaining methods pass lookups and saves straight to a DAL
 * built once in the constructor, wrapping any error with the method name. Save chooses insert or
 * update from the Id alone, so a caller must carry the Id of a previously read row to change that
 * row rather than add another.
 */
using System;
using System.Collections.Generic;
using BuzonTributarioCore.DataLayer;
using BuzonTributarioCore.EntityObjects;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects;
using static LORVAVEX.EVRERA.GLOBAL;
using Fields = BuzonTributarioCore.EntityObjects.CLS_InformacionComplementaria_Info.FieldNames;

namespace BuzonTributarioCore.BusinessLayer
{
    /// <summary>
    /// Additional attributes of the taxpayer, one row per attribute and entry date; FechaBaja DateTime.MinValue = still active (stored empty).
    /// </summary>
    public class CLS_InformacionComplementaria_BAL
    {
        /// <summary>
        /// Built from the constructor's connection string; assigning ConnectionString afterwards
        /// does not reach it.
        /// </summary>
        private readonly CLS_InformacionComplementaria_DAL atributoAdicionalDAL;
        public const string TemplateVersion = "1.0.0.0";
        public const string BookName = CLS_InformacionComplementaria_DAL.BookName;
        public string ConnectionString { get; set; }

        public CLS_InformacionComplementaria_BAL() : this(CONFIG.SystemConnectionString)
        {
        }

        public CLS_InformacionComplementaria_BAL(string connectionString)
        {
            ConnectionString = connectionString;
            atributoAdicionalDAL = new CLS_InformacionComplementaria_DAL(connectionString);
        }

        public CLS_BookStructure GetBookStructure(string AssemblyName)
        {
            try
            {
                var book = new CLS_BookInfo
                {
                    Name = BookName,
                    Description = "Almacena los atributos adicionales del contribuyente con sus fechas de alta y baja.",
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
            // Entry i lands at Coord_Y 26 + 20*i and TabIndex 4*(i+1): FechaBaja, the third entry,
            // gets Y 66 and TabIndex 12. The two date fields keep Length 0.
            var columns = new (string Name, string Type, string Description, int Length)[]
            {
                (Fields.AtributoAdicional, "TEXTO", "Atributo adicional", 1000),
                (Fields.FechaAlta, "FECHA", "Fecha de alta", 0),
                (Fields.FechaBaja, "FECHA", "Fecha de baja", 0)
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
        /// The live row with that AtributoAdicional and entry date, or null.
        /// </summary>
        public CLS_InformacionComplementaria_Info GetEntityObjectByAdditionalAttributeAndEntryDate(string atributoAdicional, DateTime fechaAlta)
        {
            try
            {
                // Both values go to the DAL unchanged, and a null result is returned as is;
                // callers must handle null.
                return atributoAdicionalDAL.GetEntityObjectByAdditionalAttributeAndEntryDate(atributoAdicional, fechaAlta);
            }
            catch (Exception ex)
            {
                throw new Exception("GetEntityObjectByAdditionalAttributeAndEntryDate: " + ex.Message);
            }
        }

        /// <summary>
        /// Every live row; null when there is none.
        /// </summary>
        public List<CLS_InformacionComplementaria_Info> GetEntityObjects()
        {
            try
            {
                return atributoAdicionalDAL.GetEntityObjects();
            }
            catch (Exception ex)
            {
                throw new Exception("GetEntityObjects: " + ex.Message);
            }
        }

        /// <summary>
        /// Inserts (Id 0) or updates the row; returns its Id.
        /// </summary>
        public int Save(CLS_InformacionComplementaria_Info info)
        {
            try
            {
                // Id 0 marks a new row. The Id returned by Insert is passed back to the caller,
                // and this method does not copy it into info.Id, so a caller keeping the object
                // should store it there.
                if (info.Id == 0)
                    return atributoAdicionalDAL.Insert(info);

                // Any non-zero Id is taken as an existing row, and that same Id is returned rather
                // than one read back from storage.
                atributoAdicionalDAL.Update(info);
                return info.Id;
            }
            catch (Exception ex)
            {
                // Only the inner message survives behind the prefix; the original exception and
                // its stack trace are dropped.
                throw new Exception("Save: " + ex.Message);
            }
        }
    }
}

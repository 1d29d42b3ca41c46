/*
 * Defines the certificates book and its six-field template and saves certificates by serial number
 * through the multi-company certificate data object, created here for this book's name.
 * SaveIfNotExist first looks up the Id for the serial number, then inserts or updates, so a serial
 * number that is found is updated rather than inserted again. GetOrCreateDefaultSubset fetches a
 * fixed-name subset over this book through the subset business object and saves a new one when
 * none is found. Failures are rethrown as plain Exceptions prefixed with the method name.
 */
using System;
using System.Collections.Generic;
using BuzonTributarioCore.DataLayer;
using BuzonTributarioCore.EntityObjects;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.InternalBooks;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.InternalBooks;

namespace BuzonTributarioCore.BusinessLayer
{
    /// <summary>
    /// The company's certificates (e.firma and seals) as the SAT lists them. The data code is the one of
    /// the company certificates (CLS_CertificadoMultiempresa_DAL), run on this book.
    /// </summary>
    public class CLS_Certificado_BAL
    {
        /// <summary>
        /// Built once in the constructor with BookName, so it reads and writes this book. Later
        /// changes to ConnectionString do not reach it.
        /// </summary>
        private CLS_CertificadoMultiempresa_DAL certificadoDAL;
        public string ConnectionString { get; set; }
        public const string TemplateVersion = "1.0.0.0";
        /// <summary>
        /// Defined here and passed to the data object. The book definition, the data object and the
        /// default subset all use it, so they stay on one book.
        /// </summary>
        public const string BookName = "BTCertificados";
        /// <summary>
        /// The fixed name used to find and create the default subset. If it is renamed, the next
        /// call no longer finds the existing subset and creates another one.
        /// </summary>
        private const string _subsetName = "SubSet_Certificados";

        public CLS_Certificado_BAL() : this(LORVAVEX.EVRERA.GLOBAL.CONFIG.SystemConnectionString)
        {
        }

        public CLS_Certificado_BAL(string connectionString)
        {
            ConnectionString = connectionString;
            certificadoDAL = new CLS_CertificadoMultiempresa_DAL(connectionString, BookName);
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
                    Description = "Almacena los certificados (Fiel y sellos) de la empresa registrados en el SAT.",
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
            // Same layout rule as the other books: the Count before each add sets the row. For
            // example, the sixth field, FechaFinal (Count 5), lands at Coord_Y 26 + 100 = 126 with
            // TabIndex 4 + 20 = 24.
            void Add(string fieldType, string fieldName, string description, int length = 0) => fields.Add(new CLS_Template_Fields
            {
                SectionType = 'E', FieldType = fieldType, FieldName = fieldName, Description = description, Length = length,
                Coord_X = 5, Coord_Y = 26 + 20 * fields.Count, Width = 112, TabIndex = 4 + 4 * fields.Count, ActualizaChecka = true
            });

            // Text lengths are 20 for the RFC and 100 for the serial number, type and state. The
            // two dates pass 0.
            Add("TEXTO", CLS_Certificado_Info.FieldNames.RFC, "RFC de empresa", 20);
            Add("TEXTO", CLS_Certificado_Info.FieldNames.NumeroSerie, "Número de serie del certificado", 100);
            Add("TEXTO", CLS_Certificado_Info.FieldNames.Tipo, "Tipo de certificado", 100);
            Add("TEXTO", CLS_Certificado_Info.FieldNames.Estado, "Estado del certificado", 100);
            Add("FECHA", CLS_Certificado_Info.FieldNames.FechaInicial, "Fecha inicial");
            Add("FECHA", CLS_Certificado_Info.FieldNames.FechaFinal, "Fecha final");
            return fields;
        }

        #endregion

        #region metodos

        /// <summary>
        /// Upserts by serial number: an existing live row with the same NumeroSerie is updated, otherwise a
        /// new one is inserted. The Id the caller passes is overwritten.
        /// </summary>
        public int SaveIfNotExist(CLS_Certificado_Info certificadoInfo)
        {
            try
            {
                // Overwrites any Id the caller set with the one found for this serial number. The
                // branch below treats 0 as not found.
                certificadoInfo.Id = certificadoDAL.GetId(certificadoInfo.NumeroSerie);

                if (certificadoInfo.Id == 0)
                    return certificadoInfo.Id = certificadoDAL.Insert(certificadoInfo);

                // Returns what Update gives back. The record keeps the Id found above.
                return certificadoDAL.Update(certificadoInfo);
            }
            catch (Exception ex)
            {
                throw new Exception("SaveIfNotExist: " + ex.Message);
            }
        }

        /// <summary>
        /// The subset over the certificates book, created on first use. From it the certificates can be
        /// synchronized with the SAT again (option BTR).
        /// </summary>
        public CLS_SubsetInfo GetOrCreateDefaultSubset()
        {
            try
            {
                var subSetBAL = new CLS_SubSet();
                // The Id found for the name goes straight to GetEntityObject, and a null result
                // means no subset exists yet.
                var subsetInfo = subSetBAL.GetEntityObject(subSetBAL.GetId(_subsetName));

                if (subsetInfo == null)
                {
                    // Created only on a call that finds no subset. It is tied to this book, and
                    // its process list names option BTR.
                    subsetInfo = new CLS_SubsetInfo
                    {
                        Name = _subsetName,
                        Description = "Certificados de la empresa",
                        BookName = BookName,
                        Condition = "",
                        Processes = new List<string> { "BTR" }
                    };
                    // Stores Save's Id on the returned object, so callers get the Id of the row
                    // just written.
                    subsetInfo.Id = subSetBAL.Save(subsetInfo);
                }

                return subsetInfo;
            }
            catch (Exception ex)
            {
                // Only the message is kept, prefixed with the method name.
                throw new Exception("GetOrCreateDefaultSubset: " + ex.Message);
            }
        }

        #endregion
    }
}

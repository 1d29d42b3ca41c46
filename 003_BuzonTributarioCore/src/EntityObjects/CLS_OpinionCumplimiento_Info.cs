/*
 * Records one retrieved compliance opinion by RFC, retrieval time and an attached document value
 * held as a string. FieldNames maps Id to NUM_DOC.
 */
using System;

namespace BuzonTributarioCore.EntityObjects
{
    public class CLS_OpinionCumplimiento_Info
    {
        #region FieldNames (Class)

        public class FieldNames
        {
            public const string Id = "NUM_DOC";
            public const string RFC = "RFC";
            public const string FechaRecuperacion = "FechaRecuperacion";
            public const string DocumentoAdjunto = "DocumentoAdjunto";
        }
        #endregion
        
        public int Id { get; set; }
        public string RFC { get; set; }
        /// <summary>
        /// Non-nullable, so it reads DateTime.MinValue when unset.
        /// </summary>
        public DateTime FechaRecuperacion { get; set; }
        public string DocumentoAdjunto { get; set; }
    }
}

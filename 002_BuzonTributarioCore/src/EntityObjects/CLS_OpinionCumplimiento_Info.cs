/*
 * Holds one retrieved compliance opinion for an RFC: when it was fetched and a reference to the
 * attached document as a string. FieldNames maps Id to NUM_DOC.
 */
using System;
namespace BuzonTributarioCore.EntityObjects
{
    [Serializable]
    public class CLS_OpinionCumplimiento_Info
    {
        #region Attributes

        public int Id { get; set; }
        public string RFC { get; set; }
        public DateTime FechaRecuperacion { get; set; }
        public string DocumentoAdjunto { get; set; }

        public class FieldNames
        {
            public const string Id = "NUM_DOC";
            public const string RFC = "RFC";
            public const string FechaRecuperacion = "FechaRecuperacion";
            public const string DocumentoAdjunto = "DocumentoAdjunto";
        }

        #endregion Attributes
    }
}

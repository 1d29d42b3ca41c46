/*
 * Holds one retrieved communication: retrieval date, folio, heading, plain and HTML content,
 * priority, read state, company RFC, related UUID, acknowledgment and total, plus an age in days
 * computed on demand. The debugger shows each instance by its Encabezado. FieldNames maps
 * properties to string keys, with Id mapped to NUM_DOC.
 */
using System;

namespace BuzonTributarioCore.EntityObjects
{
    [Serializable]
    [System.Diagnostics.DebuggerDisplay("{Encabezado}")]
    public class CLS_Comunicado_Info
    {

        #region Attributes
        public int Id { get; set; }
         public DateTime FechaRecuperacion { get; set; }
        public string FolioSAT { get; set; }
        public string Encabezado { get; set; }
        public string Contenido { get; set; }
        public string ContenidoHtml { get; set; }
        public Priority Prioridad { get; set; }
        public bool Leido { get; set; }
        public string RFCEmpresa { get; set; }
        public DateTime FechaDeteccionLectura { get; set; }
        public string UUIDAsociado { get; set; }
        public string Acuse { get; set; }
        public double Total { get; set; }
        /// <summary>
        /// Counts whole days from FechaRecuperacion to the read-detection date, or to the current
        /// local time while FechaDeteccionLectura still holds DateTime.MinValue. The int cast
        /// truncates toward zero: 3.9 days gives 3, and an end earlier than FechaRecuperacion gives
        /// a negative count. It is recomputed on every read, so an unread item's age keeps growing.
        /// </summary>
        public int Antiguedad
        {
            get
            {
                return (int)((this.FechaDeteccionLectura == DateTime.MinValue ? DateTime.Now : this.FechaDeteccionLectura) - this.FechaRecuperacion).TotalDays;
            }
        }
        public string CanceladoSAT { get; set; }

        #region Enums

        public class FieldNames
        {
            public const string Id = "NUM_DOC";
            public const string FechaRecuperacion = "FechaRecuperacion";
            public const string FolioSAT = "FolioSAT";
            public const string Encabezado = "Encabezado";
            public const string Contenido = "Contenido";
            public const string ContenidoHtml = "ContenidoHtml";
            public const string Prioridad = "Prioridad";
            public const string Leido = "Leido";
            public const string RFCEmpresa = "RFCEmpresa";
            public const string FechaDeteccionLectura = "FechaDeteccionLectura";
            public const string UUIDAsociado = "UUIDAsociado";
            public const string Acuse = "Acuse";
        }

        /// <summary>
        /// Baja is 0, so a new instance starts with Baja priority.
        /// </summary>
        public enum Priority
        {
            Baja = 0,
            Media = 1,
            Alta = 2
        }
        #endregion
        #endregion Attributes
    }
}

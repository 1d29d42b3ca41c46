/*
 * Carries one retrieved communication: its folio, header, plain and HTML content, priority, read
 * flag, read-detection date and a derived age in days. The debugger shows each instance by its
 * Encabezado. FieldNames has constants for most properties, but none for Total, Antiguedad or
 * CanceladoSAT.
 */
using System;
using System.Diagnostics;

namespace BuzonTributarioCore.EntityObjects
{
    [DebuggerDisplay("{Encabezado}")]
    public class CLS_Comunicado_Info
    {
        #region FieldNames (Class)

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

        #endregion

        /// <summary>
        /// Members take the implicit values Baja 0, Media 1 and Alta 2, so an unset Prioridad reads
        /// as Baja.
        /// </summary>
        public enum Priority
        {
            Baja,
            Media,
            Alta
        }

        public int Id { get; set; }
        public DateTime FechaRecuperacion { get; set; }
        public string FolioSAT { get; set; }
        public string Encabezado { get; set; }
        public string Contenido { get; set; }
        public string ContenidoHtml { get; set; }
        public CLS_Comunicado_Info.Priority Prioridad { get; set; }
        public bool Leido { get; set; }
        public string RFCEmpresa { get; set; }
        /// <summary>
        /// Antiguedad treats the default DateTime.MinValue here as no read detected and counts to
        /// DateTime.Now instead. Once this date is set, a recovery on the 1st at 10:00 and a
        /// detection on the 3rd at 09:00 give 1.96 days, which the int cast truncates to 1.
        /// </summary>
        public DateTime FechaDeteccionLectura { get; set; }
        public string UUIDAsociado { get; set; }
        public string Acuse { get; set; }
        public double Total { get; set; }
        // Días transcurridos desde la fecha de recuperación hasta la fecha de detección de lectura;
        // si aún no se ha detectado la lectura, se cuenta hasta la fecha actual.
        public int Antiguedad => (int)((FechaDeteccionLectura == DateTime.MinValue ? DateTime.Now : FechaDeteccionLectura) - FechaRecuperacion).TotalDays;
        public string CanceladoSAT { get; set; }
    }
}

/*
 * Describes one administrative notification. It holds the folio, issuing authority, act,
 * notification date, priority, company RFC, three file values, read state and a validity status.
 * The debugger shows it by ActoAdministrativo. Antiguedad is derived on each read from
 * FechaNotificacion and the read-detection date.
 */
using System;
using System.Diagnostics;

namespace BuzonTributarioCore.EntityObjects
{
    [DebuggerDisplay("{ActoAdministrativo}")]
    public class CLS_Notificacion_Info
    {
        #region FieldNames (Class)

        public class FieldNames
        {
            public const string Id = "NUM_DOC";
            public const string FechaRecuperacion = "FechaRecuperacion";
            public const string FolioAdministrativo = "FolioAdministrativo";
            public const string AutoridadEmisora = "AutoridadEmisora";
            public const string ActoAdministrativo = "ActoAdministrativo";
            public const string FechaNotificacion = "FechaNotificacion";
            public const string Prioridad = "Prioridad";
            public const string RFCEmpresa = "RFCEmpresa";
            public const string AvisoNotificacionFile = "AvisoNotificacionFile";
            public const string ActoAdministrativoFile = "ActoAdministrativoFile";
            public const string AcuseNotificacionFile = "AcuseNotificacionFile";
            public const string Leido = "Leido";
            public const string FechaDeteccionLectura = "FechaDeteccionLectura";
            public const string Valido = "Valido";
        }

        #endregion

        /// <summary>
        /// Implicit values are Baja 0, Media 1 and Alta 2, so an unset Prioridad reads as Baja.
        /// </summary>
        public enum Priority
        {
            Baja,
            Media,
            Alta
        }

        /// <summary>
        /// NoValidado is the last member, with value 2, not the enum default of 0.
        /// </summary>
        public enum ValidStatus
        {
            NoValido,
            Valido,
            NoValidado
        }

        public int Id { get; set; }
        public DateTime FechaRecuperacion { get; set; }
        public string FolioAdministrativo { get; set; }
        public string AutoridadEmisora { get; set; }
        public string ActoAdministrativo { get; set; }
        public DateTime FechaNotificacion { get; set; }
        public CLS_Notificacion_Info.Priority Prioridad { get; set; }
        public string RFCEmpresa { get; set; }
        public string AvisoNotificacionFile { get; set; }
        public string ActoAdministrativoFile { get; set; }
        public string AcuseNotificacionFile { get; set; }
        public bool Leido { get; set; }
        /// <summary>
        /// Antiguedad treats DateTime.MinValue here as not yet read and counts to DateTime.Now
        /// instead. A notification on the 5th at 08:00 that is read on the 12th at 20:00 gives 7.5
        /// days, truncated to 7.
        /// </summary>
        public DateTime FechaDeteccionLectura { get; set; }
        /// <summary>
        /// The initializer makes new instances start as NoValidado; without it they would start as
        /// NoValido, the 0 value.
        /// </summary>
        public CLS_Notificacion_Info.ValidStatus Valido { get; set; } = CLS_Notificacion_Info.ValidStatus.NoValidado;
        // Días transcurridos desde la fecha de notificación hasta la fecha de detección de lectura;
        // si aún no se ha detectado la lectura, se cuenta hasta la fecha actual.
        public int Antiguedad => (int)((FechaDeteccionLectura == DateTime.MinValue ? DateTime.Now : FechaDeteccionLectura) - FechaNotificacion).TotalDays;
    }
}

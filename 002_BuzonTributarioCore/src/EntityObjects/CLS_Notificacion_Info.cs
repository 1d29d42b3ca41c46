/*
 * Holds one retrieved notification: retrieval and notification dates, folio, issuing authority,
 * administrative act, priority, company RFC, three file references, read state and validity.
 * Antiguedad derives an age in days, and the debugger shows each instance by its
 * ActoAdministrativo. FieldNames maps every stored property to a string key, with Id mapped to
 * NUM_DOC.
 */
using System;

namespace BuzonTributarioCore.EntityObjects
{
    [Serializable]
    [System.Diagnostics.DebuggerDisplay("{ActoAdministrativo}")]
    public class CLS_Notificacion_Info
    {
        #region Attributes

        public int Id { get; set; }
        public DateTime FechaRecuperacion { get; set; }
        public string FolioAdministrativo { get; set; }
        public string AutoridadEmisora { get; set; }
        public string ActoAdministrativo { get; set; }
        public DateTime FechaNotificacion { get; set; }
        public Priority Prioridad { get; set; }
        public string RFCEmpresa { get; set; }
        public string AvisoNotificacionFile { get; set; }
        public string ActoAdministrativoFile { get; set; }
        public string AcuseNotificacionFile { get; set; }
        public bool Leido { get; set; }
        public DateTime FechaDeteccionLectura { get; set; }

        /// <summary>
        /// Whole days from FechaNotificacion, not FechaRecuperacion, to the read-detection date, or
        /// to the current local time while FechaDeteccionLectura is DateTime.MinValue. The value is
        /// truncated, so 5.8 days gives 5.
        /// </summary>
        public int Antiguedad
        {
            get
            {
                return (int)((this.FechaDeteccionLectura == DateTime.MinValue ? DateTime.Now : this.FechaDeteccionLectura) - this.FechaNotificacion).TotalDays;
            }
        }
        /// <summary>
        /// The initializer makes a new instance NoValidado (2), whereas default(ValidStatus), the
        /// integer 0, means NoValido.
        /// </summary>
        public ValidStatus Valido { get; set; } = ValidStatus.NoValidado;

        #region Enums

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

        /// <summary>
        /// Has the same members and numbers as CLS_Comunicado_Info.Priority but is a separate type,
        /// so converting between the two needs a cast.
        /// </summary>
        public enum Priority
        {
            Baja = 0,
            Media = 1,
            Alta = 2
        }

        public enum ValidStatus
        {
            NoValido = 0,
            Valido = 1,
            NoValidado = 2
        }
        #endregion
        #endregion Attributes
    }
}

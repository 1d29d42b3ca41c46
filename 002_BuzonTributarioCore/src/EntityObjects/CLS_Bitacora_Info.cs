/*
 * Records one run of a synchronization process: its start, an optional end, a success flag, which
 * process ran and a free-text observation. FieldNames gives the string key for each property, with
 * Id mapped to NUM_DOC.
 */
using System;

namespace BuzonTributarioCore.EntityObjects
{
    [Serializable]
    public class CLS_Bitacora_Info
    {
        #region Attributes
        public int Id { get; set; }
        public DateTime InitialDate { get; set; }
        /// <summary>
        /// Null means no end time is recorded; InitialDate is non-nullable and reads as
        /// DateTime.MinValue if never set.
        /// </summary>
        public DateTime? EndDate { get; set; }
        public bool OkExecuted { get; set; }
        public SyncProcessType SyncProcess { get; set; }
        public string Observation { get; set; }

        public class FieldNames
        {
            public const string Id = "NUM_DOC";
            public const string InitialDate = "InitialDate";
            public const string EndDate = "EndDate";
            public const string OkExecuted = "OkExecuted";
            public const string SyncProcess = "SyncProcess";
            public const string Observation = "Observation";
        }

        /// <summary>
        /// Every member has an explicit number, so reordering lines keeps the values, but changing
        /// a number changes which member a stored integer maps to. None is 0 and is the default for
        /// a new instance.
        /// </summary>
        public enum SyncProcessType
        {
            None = 0,
            Contactos = 1,
            Comunicados = 2,
            Notificaciones = 3,
            DeclaracionProvisional = 4,
            DeclaracionAcuse = 5,
            DeclaracionPago = 6,
            DeclaracionObligacion = 7,
            TramiteDevolucion = 8,
            InformacionFiscal = 9,
            Certificados = 10,
            OpinionCumplimiento = 11,
            DeclaracionInformativa = 12,
            DeclaracionAnual = 13,
            AcuseRecibo = 14,


        }
        #endregion Attributes
    }
}

using System;

namespace BuzonTributarioCore.EntityObjects
{
    /// <summary>
    /// One row of the sync log, with one entry per run of a SyncProcessType.
    /// </summary>
    public class CLS_Bitacora_Info
    {
        #region FieldNames (Class)

        public class FieldNames
        {
            public const string Id = "NUM_DOC";
            public const string InitialDate = "InitialDate";
            public const string EndDate = "EndDate";
            public const string OkExecuted = "OkExecuted";
            public const string SyncProcess = "SyncProcess";
            public const string Observation = "Observation";
        }

        #endregion
        
        /// <summary>
        /// Stored by ordinal, so members must keep their position. Removing the kept entries would
        /// renumber every later process in saved rows.
        /// </summary>
        public enum SyncProcessType
        {
            None,
            Contactos,
            Comunicados,
            Notificaciones,

            DeclaracionProvisional, // dejar por compatibilidad por mientras
            DeclaracionAcuse, // dejar por compatibilidad por mientras
            DeclaracionPago, // dejar por compatibilidad por mientras
            DeclaracionObligacion, // dejar por compatibilidad por mientras

            TramiteDevolucion,

            InformacionFiscal,
            Certificados,
            OpinionCumplimiento,
            DeclaracionInformativa, // dejar por compatibilidad por mientras
            DeclaracionAnual, // dejar por compatibilidad por mientras
            AcuseRecibo,
        }

        public int Id { get; set; }
        public DateTime InitialDate { get; set; }
        /// <summary>
        /// Null while a run has not finished; InitialDate is always set.
        /// </summary>
        public DateTime? EndDate { get; set; }
        /// <summary>
        /// OkExecuted and Observation together describe the result of the run.
        /// </summary>
        public bool OkExecuted { get; set; }
        public CLS_Bitacora_Info.SyncProcessType SyncProcess { get; set; }
        public string Observation { get; set; }
    }
}

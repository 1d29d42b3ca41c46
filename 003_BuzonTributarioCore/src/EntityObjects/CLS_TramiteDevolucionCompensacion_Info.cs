using System;
using System.Collections.Generic;

namespace BuzonTributarioCore.EntityObjects
{
    /// <summary>
    /// Refund or offset request filed with the SAT, with its payment and previous statuses.
    /// </summary>
    public class CLS_TramiteDevolucionCompensacion_Info
    {
        #region FieldNames (Class)

        public class FieldNames
        {
            public const string Id = "NUM_DOC";
            public const string NumeroControl = "NumeroControl";
            public const string TipoSolicitud = "TipoSolicitud";
            public const string Estatus = "Estatus";
            public const string TipoTramite = "TipoTramite";
            public const string Impuesto = "Impuesto";
            public const string Concepto = "Concepto";
            public const string Ejercicio = "Ejercicio";
            public const string Periodo = "Periodo";
            public const string FechaPresentacion = "FechaPresentacion";
            public const string MontoDevolver = "MontoDevolver";
            public const string FechaPago = "FechaPago";
            public const string MontoPagado = "MontoPagado";
            public const string Observaciones = "Observaciones";
            public const string Acuse = "Acuse";
            public const string NoDeclaracion = "NoDeclaracion";
            public const string AcuseRecibo = "AcuseRecibo";
        }

        #endregion

        public int Id { get; set; }
        public string NumeroControl { get; set; }
        public string TipoSolicitud { get; set; }
        public string Estatus { get; set; }
        public string TipoTramite { get; set; }
        public string Impuesto { get; set; }
        public string Concepto { get; set; }
        public int Ejercicio { get; set; }
        public string Periodo { get; set; }
        public DateTime FechaPresentacion { get; set; }
        public double MontoDevolver { get; set; }
        public DateTime FechaPago { get; set; }
        public double MontoPagado { get; set; }
        /// <summary>
        /// Filing date of the declaration the request comes from; filled only by the queries that join declarations.
        /// </summary>
        public DateTime FechaDeclaracion { get; set; }
        public string Observaciones { get; set; }
        public string Acuse { get; set; }
        public string NoDeclaracion { get; set; }
        public string AcuseRecibo { get; set; }
        public List<CLS_TramiteDevolucionCompensacionDET_Info> Detalles { get; set; }

        // Diferencia entre lo pagado y lo solicitado.
        public double Ajuste => MontoPagado - MontoDevolver;
        // Días entre la presentación de la declaración y la del trámite; -1 sin declaración.
        public int CicloPresentacion => FechaDeclaracion == DateTime.MinValue ? -1 : (int)(FechaPresentacion - FechaDeclaracion).TotalDays;
        // Días entre la presentación del trámite y su pago, o hasta hoy si no se ha pagado.
        public int CicloRecuperacion => (int)((FechaPago == DateTime.MinValue ? DateTime.Now : FechaPago) - FechaPresentacion).TotalDays;
    }
}

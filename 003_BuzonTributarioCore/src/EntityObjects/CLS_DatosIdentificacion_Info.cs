/*
 * Holds a taxpayer's identification data. This covers name, RFC, constitution date, status with
 * its detail and date, and a full address with phones, email and references. Every property is a
 * string, int or DateTime with a plain getter and setter. FieldNames gives a matching string
 * constant for each property.
 */
namespace BuzonTributarioCore.EntityObjects
{
    public class CLS_DatosIdentificacion_Info
    {
        #region FieldNames (Class)

        public class FieldNames
        {
            /// <summary>
            /// Every other constant in this class equals its property name; only Id maps to a
            /// different value, NUM_DOC.
            /// </summary>
            public const string Id = "NUM_DOC";
            public const string RazonSocial = "RazonSocial";
            public const string RFC = "RFC";
            public const string FechaConstitucion = "FechaConstitucion";
            public const string Situacion = "Situacion";
            public const string DetalleSituacion = "DetalleSituacion";
            public const string FechaSituacion = "FechaSituacion";
            public const string EstatusDomicilio = "EstatusDomicilio";
            public const string EstatusContribuyenteDomicilio = "EstatusContribuyenteDomicilio";
            public const string FechaAltaDomicilio = "FechaAltaDomicilio";
            public const string AD = "AD";
            public const string NombreEntidadFederativa = "NombreEntidadFederativa";
            public const string NombreMunicipio = "NombreMunicipio";
            public const string NombreLocalidad = "NombreLocalidad";
            public const string NombreColonia = "NombreColonia";
            public const string NombreVialidad = "NombreVialidad";
            public const string NumeroExterior = "NumeroExterior";
            public const string NumeroInterior = "NumeroInterior";
            public const string EntreCalle = "EntreCalle";
            public const string YCalle = "YCalle";
            public const string TipoVialidad = "TipoVialidad";
            public const string CodigoPostal = "CodigoPostal";
            public const string TipoInmueble = "TipoInmueble";
            public const string TelFijo = "TelFijo";
            public const string TelMovil = "TelMovil";
            public const string Correo = "Correo";
            public const string Referencias = "Referencias";
        }

        #endregion

        public int Id { get; set; }
        public string RazonSocial { get; set; }
        public string RFC { get; set; }
        /// <summary>
        /// The three dates here are non-nullable, so any that were never set read as
        /// DateTime.MinValue, not null.
        /// </summary>
        public System.DateTime FechaConstitucion { get; set; }
        public string Situacion { get; set; }
        public string DetalleSituacion { get; set; }
        public System.DateTime FechaSituacion { get; set; }
        public string EstatusDomicilio { get; set; }
        public string EstatusContribuyenteDomicilio { get; set; }
        public System.DateTime FechaAltaDomicilio { get; set; }
        public string AD { get; set; }
        public string NombreEntidadFederativa { get; set; }
        public string NombreMunicipio { get; set; }
        public string NombreLocalidad { get; set; }
        public string NombreColonia { get; set; }
        public string NombreVialidad { get; set; }
        /// <summary>
        /// Street numbers are strings, so values that are not pure digits are kept as given.
        /// </summary>
        public string NumeroExterior { get; set; }
        public string NumeroInterior { get; set; }
        public string EntreCalle { get; set; }
        public string YCalle { get; set; }
        public string TipoVialidad { get; set; }
        /// <summary>
        /// Kept as text, so leading zeros survive, which an int would drop.
        /// </summary>
        public string CodigoPostal { get; set; }
        public string TipoInmueble { get; set; }
        /// <summary>
        /// Both phone numbers are also text and keep any formatting characters the value arrives
        /// with.
        /// </summary>
        public string TelFijo { get; set; }
        public string TelMovil { get; set; }
        public string Correo { get; set; }
        /// <summary>
        /// Like the other text fields, this is null until set.
        /// </summary>
        public string Referencias { get; set; }
    }
}

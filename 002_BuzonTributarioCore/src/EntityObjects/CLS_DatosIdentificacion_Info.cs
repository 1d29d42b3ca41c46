/*
 * Holds identification data as one flat record: company name, RFC, constitution date, situation
 * with its detail and date, address status and registration date, an address split into separate
 * fields, and phones, email and references. All text values are strings, including numeric-looking
 * ones such as CodigoPostal and NumeroExterior, so leading zeros and letters are kept. FieldNames
 * has one key per property, each equal to the property name except Id, which maps to NUM_DOC.
 */
using System;

namespace BuzonTributarioCore.EntityObjects
{
    [Serializable]
    public class CLS_DatosIdentificacion_Info
    {
        #region Attributes

        public int Id { get; set; }
        public string RazonSocial { get; set; }
        public string RFC { get; set; }
        /// <summary>
        /// The dates are non-nullable, so an unknown date reads as DateTime.MinValue rather than
        /// null.
        /// </summary>
        public DateTime FechaConstitucion { get; set; }
        public string Situacion { get; set; }
        public string DetalleSituacion { get; set; }
        public DateTime FechaSituacion { get; set; }
        public string EstatusDomicilio { get; set; }
        public string EstatusContribuyenteDomicilio { get; set; }
        public DateTime FechaAltaDomicilio { get; set; }
        public string AD { get; set; }
        /// <summary>
        /// The address runs from state through municipality, locality and neighborhood to the
        /// street, with the two cross streets held in EntreCalle and YCalle.
        /// </summary>
        public string NombreEntidadFederativa { get; set; }
        public string NombreMunicipio { get; set; }
        public string NombreLocalidad { get; set; }
        public string NombreColonia { get; set; }
        public string NombreVialidad { get; set; }
        public string NumeroExterior { get; set; }
        public string NumeroInterior { get; set; }
        public string EntreCalle { get; set; }
        public string YCalle { get; set; }
        public string TipoVialidad { get; set; }
        public string CodigoPostal { get; set; }
        public string TipoInmueble { get; set; }
        public string TelFijo { get; set; }
        public string TelMovil { get; set; }
        public string Correo { get; set; }
        public string Referencias { get; set; }

        /// <summary>
        /// Keys follow the property order, which makes it easy to check that each property has
        /// exactly one.
        /// </summary>
        public class FieldNames
        {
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


        #endregion Attributes
    }
}

/*
 * Holds one contact value for a user: its medium, email or SMS, when it was updated, and who
 * validated it and when. FieldNames maps properties to string keys, with Id mapped to NUM_DOC.
 */
using System;

namespace BuzonTributarioCore.EntityObjects
{
    [Serializable]
    public class CLS_Contacto_Info
    {
        #region Attributes
        public int Id { get; set; }
        public ContactMedium TypeContact { get; set; }
        public string Contact { get; set; }
        public DateTime UpdateDate { get; set; }
        public string UserValidate { get; set; }
        public DateTime ValidationDate { get; set; }
        public string User { get; set; }

        public class FieldNames
        {
            public const string Id = "NUM_DOC";
            public const string TypeContact = "TypeContact";
            public const string Contact = "Contact";
            public const string UpdateDate = "UpdateDate";
            public const string UserValidate = "UserValidate";
            public const string ValidationDate = "ValidationDate";
        }

        /// <summary>
        /// Email is 0, so a new instance's TypeContact is Email until it is set.
        /// </summary>
        public enum ContactMedium
        {
            Email = 0,
            SMS = 1
        }

        #endregion Attributes
    }
}

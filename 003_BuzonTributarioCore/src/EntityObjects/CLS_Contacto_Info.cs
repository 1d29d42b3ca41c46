/*
 * Represents one contact entry of a given medium, with its update date and who validated it and
 * when. FieldNames names each property except User.
 */
namespace BuzonTributarioCore.EntityObjects
{
    public class CLS_Contacto_Info
    {
        #region FieldNames (Class)
        
        public class FieldNames
        {
            public const string Id = "NUM_DOC";
            public const string TypeContact = "TypeContact";
            public const string Contact = "Contact";
            public const string UpdateDate = "UpdateDate";
            public const string UserValidate = "UserValidate";
            public const string ValidationDate = "ValidationDate";
        }

        #endregion
        
        /// <summary>
        /// Values are fixed explicitly at 0 and 1, so a stored numeric value keeps meaning the same
        /// medium even if members are reordered.
        /// </summary>
        public enum ContactMedium
        {
            Email = 0,

            // dejarlo para compatibilidad, indispensable
            SMS = 1,
        }

        public int Id { get; set; }

        public CLS_Contacto_Info.ContactMedium TypeContact { get; set; }

        public string Contact { get; set; }

        public System.DateTime UpdateDate { get; set; }

        public string UserValidate { get; set; }

        public System.DateTime ValidationDate { get; set; }

        public string User { get; set; }
    }
}

/*
 * Flat record combining a user's email and phone with the dates each was updated and the
 * validation details. It has no FieldNames, and its unset dates read as DateTime.MinValue.
 */
using System;
namespace BuzonTributarioCore.EntityObjects
{
    [Serializable]
    public class CLS_ContactoReport_Info
    {
        #region Attributes

        public string User { get; set; }
        public string Email { get; set; }
        public string Phone { get; set; }
        public DateTime UpdateDateEmail { get; set; }
        public DateTime UpdateDatePhone { get; set; }
        public string Valid { get; set; }
        public string UserValidate { get; set; }
        public DateTime ValidationDate { get; set; }
        #endregion Attributes
    }
}

/*
 * Flat row for a contact report. It joins a user's email and phone, the date each was last
 * updated, and the validation status, validator and validation date.
 */
using System;

namespace BuzonTributarioCore.EntityObjects
{
    public class CLS_ContactoReport_Info
    {
        #region Contructor

        public CLS_ContactoReport_Info()
        {
        }

        #endregion

        public string User { get; set; }
        public string Email { get; set; }
        public string Phone { get; set; }
        public DateTime UpdateDateEmail { get; set; }
        public DateTime UpdateDatePhone { get; set; }
        public string Valid { get; set; }
        public string UserValidate { get; set; }
        public DateTime ValidationDate { get; set; }
    }
}

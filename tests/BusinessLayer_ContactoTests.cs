/*
 * Checks the company-contacts business layer against a user table and the contacts book. The
 * report matches each stored email to a dbtabpass user, validation marks a row valid for the
 * current user, unmatched emails are listed, old contacts are pruned and update dates are read
 * from an acknowledgement PDF. Every test starts from Setup.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BuzonTributarioCore.BusinessLayer;
using BuzonTributarioCore.EntityObjects;
using LORVAVEX.EVRERA.Classes;
using LORVAVEX.EVRERA.DataAccess;
using Xunit;

namespace BuzonTributario.Tests
{
    public class BusinessLayer_ContactoTests : IDisposable
    {
        private readonly TestDatabase db = new TestDatabase();

        public void Dispose() => db.Dispose();

        /// <summary>
        /// One email belongs to the dbtabpass user, the phone is stored as an SMS contact, and one
        /// email matches no user.
        /// </summary>
        private const string Email = "ana@empresa.mx", Phone = "5512345678", Unknown = "otro@correo.mx";

        /// <summary>A user Ana in dbtabpass, the contacts as the SAT sync stores them and a six-month validation period.</summary>
        private CLS_Contacto_BAL Setup()
        {
            // The user table lives in the password database, a connection separate from the books.
            // Its stored email differs from Email only in letter case, yet the report still
            // matches it.
            SqlHelper.ExecuteNonQuery(CLS_USUARIO.Table, LORVAVEX.EVRERA.GLOBAL.CONFIG.PassConnectionString);
            SqlHelper.ExecuteNonQuery("INSERT INTO dbtabpass VALUES ('ana', 'x', 'Ana López', 'AL', 'ANA@empresa.mx')", LORVAVEX.EVRERA.GLOBAL.CONFIG.PassConnectionString);
            new BalBooks(new CLS_Contacto_BAL().GetBookStructure("BuzonTributario"), new CLS_Configuracion_BAL().GetBookStructure("BuzonTributario"));
            new CLS_Configuracion_BAL().Save(new CLS_Configuracion_Info { PeriodoValidacionContactos = CLS_Configuracion_Info.TimePeriod.SeisMeses });

            var bal = new CLS_Contacto_BAL();
            var contacts = new List<CLS_Contacto_Info>
            {
                new CLS_Contacto_Info { TypeContact = CLS_Contacto_Info.ContactMedium.Email, Contact = Email },
                new CLS_Contacto_Info { TypeContact = CLS_Contacto_Info.ContactMedium.SMS, Contact = Phone },
                new CLS_Contacto_Info { TypeContact = CLS_Contacto_Info.ContactMedium.Email, Contact = Unknown }
            };
            bal.DeleteOldContacts(contacts);
            contacts.ForEach(c => bal.InsertIfNotExists(c));
            // Inserting an existing contact again, even with only Contact set, must return the
            // existing id rather than add a row.
            Assert.Equal(bal.InsertIfNotExists(contacts[0]), bal.InsertIfNotExists(new CLS_Contacto_Info { Contact = Email }));
            return bal;
        }

        [Fact]
        public void Report_ShowsValidAfterUpdateValidation_AndOnlyForTheValidatedUser()
        {
            CLS_Contacto_BAL bal = Setup();

            List<CLS_ContactoReport_Info> report = bal.GetEntityObjectsForReport();
            // Only two rows appear, because the phone is reported as the Phone of the matched
            // user's row instead of as a row of its own.
            Assert.Equal(2, report.Count);
            CLS_ContactoReport_Info ana = report.Single(r => r.Email == Email);
            Assert.Equal(("Ana López", Phone, "No válido"), (ana.User, ana.Phone, ana.Valid));

            // Validation is keyed by a report row's email and phone. Afterwards the row shows TST
            // as the validating user and a validation time within a minute of now.
            Assert.True(bal.UpdateValidation(new CLS_ContactoReport_Info { Email = ana.Email, Phone = ana.Phone }));

            report = bal.GetEntityObjectsForReport();
            ana = report.Single(r => r.Email == Email);
            Assert.Equal(("Válido", "TST"), (ana.Valid, ana.UserValidate));
            Assert.True((DateTime.Now - ana.ValidationDate).TotalMinutes < 1);
            CLS_ContactoReport_Info other = report.Single(r => r.Email == Unknown);
            Assert.Equal((null, "No válido"), (other.User, other.Valid));
        }

        [Fact]
        public void ContactsDontFound_AndDeleteOldContacts_WorkOnTheCompanyContacts()
        {
            CLS_Contacto_BAL bal = Setup();

            Assert.Contains(Unknown, bal.ContactsDontFound());
            Assert.DoesNotContain(Email, bal.ContactsDontFound());

            // Passing only the company email removes the other two stored contacts, as the
            // returned count of two shows.
            Assert.Equal(2, bal.DeleteOldContacts(new List<CLS_Contacto_Info> { new CLS_Contacto_Info { Contact = Email } }));
            Assert.Equal(Email, bal.GetEntityObjectsForReport().Single().Email);
            Assert.Equal(1, bal.SetUpdateDate(Email, new DateTime(2024, 5, 6)));
            Assert.Equal(new DateTime(2024, 5, 6), bal.GetEntityObjectsForReport().Single().UpdateDateEmail);
        }

        [Fact]
        public void ExtractContactUpdateDateByAcuse_GivesTheContactAndDateThatSetUpdateDateStores()
        {
            CLS_Contacto_BAL bal = Setup();
            string acuse = Path.Combine(db.Folder, "acuse.pdf");
            // The writer's fonts take ASCII only, so the labels carry no accents. The contact and
            // the date are read from these lines.
            File.WriteAllBytes(acuse, BalBooks.Pdf("Acuse de actualizacion de medios de contacto", "RFC: AAA010101AAA",
                "Correo electronico: " + Email, "Fecha de actualizacion: 06/05/2024 10:15:30"));

            CLS_Contacto_Info updated = bal.ExtractContactUpdateDateByAcuse(acuse);

            // The date is read day first: 06/05 gives month 5, day 6, and the time of day is kept.
            Assert.Equal((Email, new DateTime(2024, 5, 6, 10, 15, 30)), (updated.Contact, updated.UpdateDate));
            Assert.Equal(1, bal.SetUpdateDate(updated.Contact, updated.UpdateDate));
            Assert.Equal(updated.UpdateDate, bal.GetEntityObjectsForReport().Single(r => r.Email == Email).UpdateDateEmail);
        }
    }
}

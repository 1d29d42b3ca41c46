/*
 * Exercises the comunicado and notificación data-access classes directly against a test database.
 * Each test first creates the needed book through BalBooks from the business class's book
 * structure. It then inserts rows through the DAL and reads them back through its queries,
 * checking ids, filters, ordering, priority counts, soft deletion and attachment names. The
 * assertions rely on how ids are handed out: a fresh book reports 0 as its last id, and each
 * insert gives the next number.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using BuzonTributarioCore.BusinessLayer;
using BuzonTributarioCore.DataLayer;
using BuzonTributarioCore.EntityObjects;
using LORVAVEX.EVRERA.DataAccess;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects;
using Xunit;

namespace BuzonTributario.Tests
{
    public class DataLayerTests : IDisposable
    {
        private readonly TestDatabase db = new TestDatabase();

        public void Dispose() => db.Dispose();

        [Fact]
        public void Comunicado_IsInsertedReadFoundUpdatedAndSoftDeleted()
        {
            // The DAL works on the book's tables, so the book must exist before any call below.
            new BalBooks(new CLS_Comunicado_BAL().GetBookStructure("BuzonTributario"));
            var dal = new CLS_Comunicado_DAL();
            Assert.Equal(0, dal.GetLastId());

            var info = new CLS_Comunicado_Info { FechaRecuperacion = new DateTime(2024, 3, 5, 10, 30, 0), FolioSAT = "F-1", Encabezado = "Aviso", Contenido = "Texto",
                Prioridad = CLS_Comunicado_Info.Priority.Alta, RFCEmpresa = "AAA010101AAA" };
            info.Id = dal.Insert(info);
            // The second row is already read, has no priority set, and is the only row left once
            // the first is deleted.
            int other = dal.Insert(new CLS_Comunicado_Info { FechaRecuperacion = new DateTime(2024, 4, 1), FolioSAT = "F-2", Leido = true });

            CLS_Comunicado_Info read = dal.GetEntityObject(info.Id);
            Assert.Equal(("F-1", "Aviso", CLS_Comunicado_Info.Priority.Alta, new DateTime(2024, 3, 5, 10, 30, 0)), (read.FolioSAT, read.Encabezado, read.Prioridad, read.FechaRecuperacion));
            // The range runs from midnight to 23:59:59 on the first row's day, which includes its
            // 10:30 time but not the second row's later date.
            Assert.Equal(new[] { info.Id }, dal.GetEntityObjectsByDateRange(new DateTime(2024, 3, 5), new DateTime(2024, 3, 5, 23, 59, 59)).Select(c => c.Id));
            Assert.Equal(new[] { info.Id }, dal.GetPriorityEntityObjects().Select(c => c.Id));
            Assert.True(dal.Exists("F-1"));

            read.Leido = true;
            dal.Update(read);
            // With no unread priority row left, the method gives null rather than an empty
            // sequence.
            Assert.Null(dal.GetPriorityEntityObjects());
            // GetLastId gives the highest id in the book, here the second insert.
            Assert.Equal(other, dal.GetLastId());

            // DeleteLogic returns the number of rows it marked: 1 the first time, 0 when the row
            // is already deleted.
            Assert.Equal(1, dal.DeleteLogic(info.Id));
            Assert.Equal(0, dal.DeleteLogic(info.Id));
            // A logically deleted row no longer reads back, and GetEntityObjects leaves it out
            // too.
            Assert.Null(dal.GetEntityObject(info.Id));
            Assert.Equal(new[] { other }, dal.GetEntityObjects().Select(c => c.Id));
            // The new id follows other, which stays the highest id even though the deleted row is
            // still stored.
            Assert.Equal(other + 1, dal.Insert(new CLS_Comunicado_Info { FechaRecuperacion = DateTime.Now }));
        }

        [Fact]
        public void Notificacion_TSqlQueriesReturnTheRightRows()
        {
            new BalBooks(new CLS_Notificacion_BAL().GetBookStructure("BuzonTributario"));
            var dal = new CLS_Notificacion_DAL();
            // The apostrophe in the folio checks that lookups by this folio handle quoting.
            int late = dal.Insert(new CLS_Notificacion_Info { FechaRecuperacion = new DateTime(2024, 12, 1), FolioAdministrativo = "A'1", Prioridad = CLS_Notificacion_Info.Priority.Alta });
            int early = dal.Insert(new CLS_Notificacion_Info { FechaRecuperacion = new DateTime(2024, 2, 1), FolioAdministrativo = "B2", Prioridad = CLS_Notificacion_Info.Priority.Baja });

            Assert.Equal(late, dal.GetEntityObjectByFolioAdministrativo("A'1").Id);               // TOP 1
            Assert.True(dal.Exists("B2"));
            // early was inserted after late, so ordering by id would give the reverse; the rows
            // must come back by their date.
            Assert.Equal(new[] { early, late }, dal.GetEntityObjects().Select(n => n.Id));        // ORDER BY CONVERT(datetime, x, 103)
            // The tuple counts high, medium and low priority: late is high and early low, giving
            // (1, 0, 1). After early moves to medium below, it becomes (1, 1, 0).
            Assert.Equal((1, 0, 1), dal.GetCountNotifications());                                // SUM(IIF(...))
            Assert.Equal(1, dal.SetNotificationPriority(early, CLS_Notificacion_Info.Priority.Media));  // SELECT @@RowCount
            Assert.Equal((1, 1, 0), dal.GetCountNotifications());
            // early was inserted last, so it holds the highest id.
            Assert.Equal(early, dal.GetLastId());
        }

        [Fact]
        public void Attachment_IsSavedReadBackAndItsNameCopiedToTheRow()
        {
            new BalBooks(new CLS_Notificacion_BAL().GetBookStructure("BuzonTributario"));
            var dal = new CLS_Notificacion_DAL();
            int id = dal.Insert(new CLS_Notificacion_Info { FechaRecuperacion = DateTime.Today, FolioAdministrativo = "N-1" });
            CLS_BookInfo book = new LORVAVEX.MINETRA.CoreFoundation.eBOOK.BusinessLayer.CLS_Book().GetBook(CLS_Notificacion_DAL.BookName);
            var attachments = new CLS_FileFieldAttachmentBAL();
            // The attachment is keyed by book id, section E, row id and field name, and the same
            // four values read it back.
            attachments.Save(new CLS_FileFieldAttachInfo { BookId = book.Id, SectionType = "E", RowId = id, FieldName = "ActoAdministrativoFile", FileName = "acto.pdf", FileData = new byte[] { 1, 2, 3 } });

            Assert.Equal(new byte[] { 1, 2, 3 }, attachments.GetFileData(book.Id, "E", id, "ActoAdministrativoFile"));
            // No file was saved for this field, so its name reads as null.
            Assert.Null(attachments.GetFileName(book.Id, "E", id, "AcuseNotificacionFile"));
            dal.FixAttachments();                                                                 // UPDATE … FROM … INNER JOIN dbFilesUploaded
            // FixAttachments copies the saved file name into the row's field of the same name.
            Assert.Equal("acto.pdf", dal.GetEntityObject(id).ActoAdministrativoFile);
        }
    }
}

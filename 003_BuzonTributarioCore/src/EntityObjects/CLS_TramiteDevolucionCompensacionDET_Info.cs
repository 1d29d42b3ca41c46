namespace BuzonTributarioCore.EntityObjects
{
    /// <summary>
    /// Previous status of a refund request (detail row); EstatusAnterior is the Id of the status catalog entry.
    /// </summary>
    public class CLS_TramiteDevolucionCompensacionDET_Info
    {
        #region FieldNames (Class)

        public class FieldNames
        {
            public const string Id = "NUM_DOC";
            public const string EstatusAnterior = "EstatusAnterior";
        }

        #endregion

        public int Id { get; set; }
        public int EstatusAnterior { get; set; }
    }
}

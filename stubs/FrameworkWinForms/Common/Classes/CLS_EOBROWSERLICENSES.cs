// Stand-in for the maker's browser-engine licence source (CLS_EOBROWSERLICENSES): it has no licence key to give.
namespace LORVAVEX.MINETRA.WinForms.Common.Classes
{
    public class CLS_EOBROWSERLICENSES
    {
        /// <summary>The licence key read by GetLicences; empty when none is held.</summary>
        public string License { get; private set; } = "";

        /// <summary>Reads the licence held for the browser engine. No licence is held here, so License stays empty.</summary>
        public void GetLicences()
        {
            License = "";
        }
    }
}

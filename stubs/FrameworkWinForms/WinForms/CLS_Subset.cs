// Stand-in for the maker's subset viewer (LORVAVEX.MINETRA.WinForms.eBOOK.CLS_Subset): shows the subset's rows and names its processes.
using System;
using System.Collections;
using System.Collections.Generic;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.InternalBooks;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.InternalBooks;

namespace LORVAVEX.MINETRA.WinForms.eBOOK
{
    public class CLS_Subset
    {
        /// <summary>
        /// Shows the rows of the subset's book that meet its stored condition, titled with its description. Its processes
        /// (program option keys) are listed under the grid as text: the program runs options from its menu and command line,
        /// and nothing hands a row to one from here. The callers pass an empty parameter table and true.
        /// </summary>
        public void PerformSubSet(int subsetId, Hashtable parameters, bool b)
        {
            var subSet = new CLS_SubSet();
            CLS_SubsetInfo subset = subSet.GetEntityObject(subsetId) ?? throw new Exception($"No existe el subconjunto con Id {subsetId}.");
            List<string> processes = subSet.GetSubsetProcessList(subsetId);
            string note = processes.Count > 0 ? "Procesos: " + string.Join(", ", processes) : null;
            new BookGridForm(string.IsNullOrEmpty(subset.Description) ? subset.Name : subset.Description, subSet.GetData(subsetId), note).ShowWindow();
        }
    }
}

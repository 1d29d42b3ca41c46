// Stand-in for the maker's option dispatcher base (LORVAVEX.MINETRA.WinForms.Common.BaseMenuOptions).
using System.Collections.Generic;
using System.Windows.Forms;

namespace LORVAVEX.MINETRA.WinForms.Common
{
    public class BaseMenuOptions
    {
        protected List<string> m_ParameterList = new List<string>();

        public BaseMenuOptions(string menuOptionKeys) { OptionKeys = menuOptionKeys ?? ""; }

        /// <summary>The option key the menu or command line asked for.</summary>
        public string OptionKeys { get; }

        /// <summary>The option's parameters (never null).</summary>
        public List<string> ParameterList { get => m_ParameterList; set => m_ParameterList = value ?? new List<string>(); }

        /// <summary>The main window: forms open as its MDI children; without it they open modally.</summary>
        public Form ParentForm { get; set; }

        /// <summary>Runs the option; the base knows no options of its own.</summary>
        public virtual void PerformOption() { }
    }
}

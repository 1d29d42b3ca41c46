// Stand-in assembly settings: the maker's window stand-ins reach the few plumbing members kept internal here.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Lorvavex.WinForms")]

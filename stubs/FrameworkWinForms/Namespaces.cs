// Stand-in declarations of the maker's UI namespaces that the program imports without using a type from them.
namespace LORVAVEX.MINETRA.WinForms.eMail { internal static class NamespaceDeclaration { } }
namespace LORVAVEX.MINETRA.Miscelaneos { internal static class NamespaceDeclaration { } }
namespace LORVAVEX.MINETRA.Classes { internal static class NamespaceDeclaration { } }
namespace LORVAVEX.EVRERA.Utils { internal static class NamespaceDeclaration { } }
namespace MinetraCore { internal static class NamespaceDeclaration { } }
namespace MinetraLogic { internal static class NamespaceDeclaration { } }
namespace MinetraPresentation { internal static class NamespaceDeclaration { } }

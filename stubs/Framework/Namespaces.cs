// Stand-in for framework namespaces that the program imports without using any of their types.
namespace LORVAVEX.MINETRA.CoreFoundation.CHK_NET.DataTableUtils.Methods { internal static class Namespace { } }
namespace LORVAVEX.MINETRA.CoreFoundation.CHK_NET.XmlUtils.Methods { internal static class Namespace { } }
namespace LORVAVEX.MINETRA.CoreFoundation.eBook.DataLayer { internal static class Namespace { } }
namespace LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataAccess { internal static class Namespace { } }
namespace LORVAVEX.MINETRA.CoreFoundation.eFACT.EntityObjects { internal static class Namespace { } }

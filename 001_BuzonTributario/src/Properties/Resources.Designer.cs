// Strongly typed access to the program's resources (Properties/Resources.resx).
namespace BuzonTributario.Properties
{
    using System.Drawing;
    using System.Globalization;
    using System.Resources;

    internal class Resources
    {
        private static ResourceManager resourceMan;

        internal Resources() { }

        internal static ResourceManager ResourceManager =>
            resourceMan ?? (resourceMan = new ResourceManager("BuzonTributario.Properties.Resources", typeof(Resources).Assembly));

        internal static CultureInfo Culture { get; set; }

        /// <summary>The program's key name: BuzonTributario.</summary>
        internal static string ProgramName => ResourceManager.GetString("ProgramName", Culture);

        internal static Bitmap bofileattachment_32x32 => (Bitmap)ResourceManager.GetObject("bofileattachment_32x32", Culture);

        internal static Bitmap boproductgroup_16x16 => (Bitmap)ResourceManager.GetObject("boproductgroup_16x16", Culture);

        internal static Bitmap boproductgroup_32x32 => (Bitmap)ResourceManager.GetObject("boproductgroup_32x32", Culture);

        internal static Bitmap properties_16x16 => (Bitmap)ResourceManager.GetObject("properties_16x16", Culture);

        internal static Bitmap properties_32x32 => (Bitmap)ResourceManager.GetObject("properties_32x32", Culture);
    }
}

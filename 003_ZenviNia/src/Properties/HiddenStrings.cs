// Holders of strings the obfuscator hid from the reader. Their text is not recovered: each
// member returns a placeholder that names its entry.
namespace ZenviNia
{
    internal static class GGL
    {
        internal static string title = "[GGL.title]";
        internal static string n451901 = "[GGL.n451901]", n451886 = "[GGL.n451886]", n451891 = "[GGL.n451891]", n451896 = "[GGL.n451896]";
        internal static string n451566 = "[GGL.n451566]", n451548 = "[GGL.n451548]";

        internal static string lic()
        {
            return "[GGL.lic]";
        }
    }

    internal static class NA
    {
        internal static string l23733 = "[NA.l23733]";
    }

    internal static class ab
    {
        internal static string ahu = "[ab.ahu]";
    }

    internal static class j
    {
        internal static string afr = "[j.afr]", puw = "[j.puw]";
    }
}

// Holders of the plug-in's hidden strings. Their text is not recovered: each
// member returns a placeholder that names its entry.
namespace ZenviNia
{
    /// <summary>
    /// Every member here is a static string whose starting text is its class and member name in
    /// square brackets. The fields are neither const nor readonly, so code in the same assembly can
    /// assign them.
    /// </summary>
    internal static class GGL
    {
        internal static string title = "[GGL.title]";
        internal static string n451901 = "[GGL.n451901]", n451886 = "[GGL.n451886]", n451891 = "[GGL.n451891]", n451896 = "[GGL.n451896]";
        internal static string n451566 = "[GGL.n451566]", n451548 = "[GGL.n451548]";

        /// <summary>
        /// As a method, this cannot be reassigned the way the fields can, and it returns the same
        /// literal on every call.
        /// </summary>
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

    /// <summary>
    /// The placeholder of a hidden string that is read as a Guid: stable and distinct for each
    /// entry, made from the entry's own name.
    /// </summary>
    internal static class HiddenGuid
    {
        /// <summary>
        /// Hashes the UTF-8 bytes of entry with MD5 and uses the digest as the Guid's bytes,
        /// returned in the default hyphenated lowercase form. The same entry gives the same text on
        /// every run, and a null entry makes GetBytes throw.
        /// </summary>
        internal static string Of(string entry)
        {
            // MD5 always yields exactly 16 bytes, the length the Guid(byte[]) constructor
            // requires. The using block disposes the hasher after its single hash.
            using (System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create())
                return new System.Guid(md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(entry))).ToString();
        }
    }

    internal static class afb
    {
        /// <summary>
        /// Entry n: a Guid built from the number, since some entries are read as Guids.
        /// </summary>
        internal static string prh(int n)
        {
            // n fills the Guid's first 32-bit field and every other field is zero. So prh(1) gives
            // 00000001-0000-0000-0000-000000000000, and prh(-1) gives
            // ffffffff-0000-0000-0000-000000000000.
            return new System.Guid(n, 0, 0, new byte[8]).ToString();
        }
    }

    internal static class _structureClasses
    {
        /// <summary>
        /// In this class, every field but baq starts as its class and name in brackets.
        /// </summary>
        internal static string agp = "[_structureClasses.agp]", alc = "[_structureClasses.alc]", alx = "[_structureClasses.alx]", aly = "[_structureClasses.aly]", auf = "[_structureClasses.auf]", auh = "[_structureClasses.auh]", aui = "[_structureClasses.aui]", auj = "[_structureClasses.auj]";
        internal static string auk = "[_structureClasses.auk]", aul = "[_structureClasses.aul]", aum = "[_structureClasses.aum]", aun = "[_structureClasses.aun]", auo = "[_structureClasses.auo]", aup = "[_structureClasses.aup]", auq = "[_structureClasses.auq]", aur = "[_structureClasses.aur]";
        internal static string aus = "[_structureClasses.aus]", aut = "[_structureClasses.aut]", auu = "[_structureClasses.auu]", auv = "[_structureClasses.auv]", auw = "[_structureClasses.auw]", aux = "[_structureClasses.aux]", auy = "[_structureClasses.auy]", auz = "[_structureClasses.auz]";
        internal static string ava = "[_structureClasses.ava]", avb = "[_structureClasses.avb]", avc = "[_structureClasses.avc]", avd = "[_structureClasses.avd]", ave = "[_structureClasses.ave]", avf = "[_structureClasses.avf]", avg = "[_structureClasses.avg]", avh = "[_structureClasses.avh]";
        internal static string avi = "[_structureClasses.avi]", avj = "[_structureClasses.avj]", avk = "[_structureClasses.avk]", avl = "[_structureClasses.avl]", avm = "[_structureClasses.avm]", avn = "[_structureClasses.avn]", avo = "[_structureClasses.avo]", avp = "[_structureClasses.avp]";
        internal static string avq = "[_structureClasses.avq]", avr = "[_structureClasses.avr]", avs = "[_structureClasses.avs]", avt = "[_structureClasses.avt]", avu = "[_structureClasses.avu]", avv = "[_structureClasses.avv]", avw = "[_structureClasses.avw]", awa = "[_structureClasses.awa]";
        /// <summary>
        /// This runs once, when the class is first initialised. The text passed in, not the field's
        /// name, fixes the Guid, so renaming the field alone leaves its value unchanged.
        /// </summary>
        internal static string baq = HiddenGuid.Of("_structureClasses.baq");
    }

    internal static class _materialProperties
    {
        internal static string bde = "[_materialProperties.bde]", bdh = "[_materialProperties.bdh]", beh = "[_materialProperties.beh]", bik = "[_materialProperties.bik]", bil = "[_materialProperties.bil]", bim = "[_materialProperties.bim]", bin = "[_materialProperties.bin]", bio = "[_materialProperties.bio]";
        internal static string bip = "[_materialProperties.bip]", biq = "[_materialProperties.biq]", bir = "[_materialProperties.bir]", bit = "[_materialProperties.bit]", biu = "[_materialProperties.biu]", biv = "[_materialProperties.biv]";
        /// <summary>
        /// This uses the same scheme as baq, keyed by its own qualified name rather than baq's.
        /// </summary>
        internal static string biy = HiddenGuid.Of("_materialProperties.biy");
    }

    internal static class _Direction
    {
        /// <summary>
        /// These two fields are read and assigned independently; nothing here links them.
        /// </summary>
        internal static string mName = "[_Direction.mName]", mDescription = "[_Direction.mDescription]";
    }

    internal static class ggMidasCreateOrFindNode
    {
        internal static string ars = "[ggMidasCreateOrFindNode.ars]";
    }
}

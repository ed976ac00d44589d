using System.Collections.Generic;
using ZenviNia.Structure.Props;

namespace ZenviNia.SectionCatalogue
{
    /// <summary>
    /// One region's section families.
    /// </summary>
    public class StructRegCollection
    {
        internal string mStrTitle = "";
        internal SortedDictionary<string, StructPropCollection> profileList = new SortedDictionary<string, StructPropCollection>();
    }

    /// <summary>
    /// One family's sections, by title.
    /// </summary>
    public class StructPropCollection
    {
        internal string mStrTitle = "";
        internal SortedDictionary<string, StructBaseProperties> mSectLib = new SortedDictionary<string, StructBaseProperties>();
    }

    public partial class StructCatalogueCollection
    {
        /// <summary>
        /// No section catalogue ships with the plug-in, so the collection starts empty.
        /// </summary>
        internal void fillCatalogueCollection()
        {
            sectReg = new SortedDictionary<string, StructRegCollection>();
        }
    }
}

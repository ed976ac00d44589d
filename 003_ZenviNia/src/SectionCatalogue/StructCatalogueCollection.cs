using System.Collections.Generic;
using ZenviNia.Structure.Props;

namespace ZenviNia.SectionCatalogue
{
    /// <summary>
    /// Contains the structural section catalogue collection.
    /// </summary>
    public partial class StructCatalogueCollection
    {
        /// <summary>
        /// Contains the structural section catalog registry dictionary.
        /// </summary>
        private SortedDictionary<string, StructRegCollection> sectReg;
        internal void prepareCatalogue()
        {
        }
        /// <summary>
        /// Gets the structural section catalogue registry collection, generates a new one if it doesn't exist.
        /// </summary>
        internal SortedDictionary<string, StructRegCollection> regCollection
        {
            get
            {
                // The catalogue is filled only while sectReg is still null, so later reads return
                // the existing dictionary without refilling it.
                if (sectReg == null)
                    fillCatalogueCollection();
                return sectReg;
            }
        }
        /// <summary>
        /// Collects all registry, profile and section titles in the catalogue.
        /// </summary>
        public string getTitles()
        {
            string titles = "";
            // This repeats the lazy check from regCollection because the loop below reads the
            // field directly.
            if (sectReg == null)
                fillCatalogueCollection();
            // SortedDictionary enumerates in key order, so registries appear sorted by key rather
            // than by title.
            foreach (StructRegCollection reg in sectReg.Values)
            {
                // Registry "A" with profile "P" holding section "S" yields "A;,P;,S;".
                titles += (reg.mStrTitle + ";");
                foreach (StructPropCollection profile in reg.profileList.Values)
                {
                    titles += ("," + profile.mStrTitle + ";");
                    foreach (StructBaseProperties section in profile.mSectLib.Values)
                        titles += ("," + section.Title + ";");
                }
            }
            return titles;
        }
    }
}

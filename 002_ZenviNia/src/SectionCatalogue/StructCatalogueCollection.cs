/*
 * Holds a map of region collections keyed by string, filled by fillCatalogueCollection the first
 * time it is found null, and renders it as an indented text tree of regions, profiles and
 * sections.
 */
using Rhino.Geometry;
using System.Collections.Generic;

namespace ZenviNia.SectionCatalogue
{
  public partial class StructCatalogueCollection
  {
    /// <summary>
    /// Stays null until StructRegions or getTitles first reads it; its sorted keys fix the region
    /// order in getTitles.
    /// </summary>
    SortedDictionary<string, StructRegCollection> mRegions;
    internal void Reset()
    {
    }
    internal SortedDictionary<string, StructRegCollection> StructRegions
    {
      get
      {
        if (mRegions == null)
          fillCatalogueCollection();
        return mRegions;
      }
    }
    public string getTitles()
    {
      string title = "";
      // Repeats the lazy fill from StructRegions, so titles can be built before the map has been
      // read.
      if (mRegions == null)
        fillCatalogueCollection();
      foreach (StructRegCollection reg in mRegions.Values)
      {
        // Each level adds one tab, giving region, then a tab and a profile, then two tabs and a
        // section, each on its own line.
        title = title + reg.mStrTitle + "\n";
        foreach (StructPropCollection prp in reg.profileList.Values)
        {
          title = title + "\t" + prp.mStrTitle + "\n";
          foreach (Structure.Props.StructBaseProperties sp in prp.mSectLib.Values)
            title = title + "\t\t" + sp.Title + "\n";
        }
      }
      return title;
    }
  }
}

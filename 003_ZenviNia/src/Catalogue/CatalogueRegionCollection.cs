/*
 * Keeps items in a single list; items must be classes marked by an empty interface, with
 * parameterless constructors.
 */
using System.Collections.Generic;

namespace ZenviNia.Catalogue
{
    public interface ICatalogueCollectionItem
    {
    }

    public class ExternalRegionCatalogueFilter
    {
    }

    public class CatalogueRegionCollection<T> where T : class, ICatalogueCollectionItem, new()
    {
        internal List<T> mItems = new List<T>();
    }
}

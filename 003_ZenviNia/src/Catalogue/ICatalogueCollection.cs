/*
 * Interfaces for named catalogue collections, and for external region collections that convert
 * through a filter into typed region collections.
 */
namespace ZenviNia.Catalogue
{
  public interface ICatalogueCollection
  {
    string getName();
  }

  public interface IExternalRegionCollection
  {
    CatalogueRegionCollection<T> convert<T>(ExternalRegionCatalogueFilter filter) where T : class, ICatalogueCollectionItem, new();
  }
}

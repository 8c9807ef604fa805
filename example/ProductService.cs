/*
 * Serves the root query's fields from the in-memory data, each method returning what its
 * attribute's graph type expects: a queryable that the paged type counts and pages, one product, a
 * list, or a dynamic fetch result. FetchProducts narrows the query one filter entry at a time,
 * then Create counts, sorts and pages it.
 */
using System.Collections.Generic;
using System.Linq;
using GraphQL.Types;
using Sellaro.AspNetCore.GraphQL.GqlDynamicFetch;
using Sellaro.AspNetCore.GraphQL.Query;

namespace Example
{
  /// <summary>
  /// The root query's fields: each public method becomes one.
  /// </summary>
  public class ProductService
  {
    private readonly ExampleData _data;
    private readonly GqlDynamicFetchFilter<Product> _filter;

    public ProductService(ExampleData data, GqlDynamicFetchFilter<Product> filter)
    {
      _data = data;
      _filter = filter;
    }

    [GraphQLQuery(typeof(ProductGraphType))]
    public IQueryable<Product> Products(string name)
    {
      // A null name keeps every product; the match is case-sensitive, so "e" keeps Apple and
      // Cherry but not Banana.
      return _data.Query<Product>().Where(x => name == null || x.Name.Contains(name));
    }

    [GraphQL(typeof(ProductGraphType))]
    public Product Product(int id)
    {
      return _data.Query<Product>().Single(x => x.Id == id);
    }

    [GraphQL(typeof(ListGraphType<ProductGraphType>))]
    public List<Product> ProductsByColor(Color color)
    {
      return _data.Query<Product>().Where(x => x.Color == color).ToList();
    }

    [GraphQL(typeof(GqlDynamicFetchOutputGraphType<ProductGraphType, Product>))]
    public GqlDynamicFetchOutput<Product> FetchProducts(GqlDynamicFetchInput input)
    {
      var query = _data.Query<Product>();
      foreach (var entry in input.Filter ?? new List<GqlDynamicFetchFilterEntry>())
      {
        query = _filter.Filter(query, entry);
      }

      return GqlDynamicFetchOutput<Product>.Create(query, input);
    }
  }

  /// <summary>
  /// Handles the "category" entry: products whose category's title equals Value.
  /// </summary>
  public class CategoryTitleFilter : IGqlDynamicFetchFilter<Product>
  {
    private readonly ExampleData _data;

    public CategoryTitleFilter(ExampleData data)
    {
      _data = data;
    }

    public IQueryable<Product> DoFilter(IQueryable<Product> queryable, GqlDynamicFetchFilterEntry filterEntry)
    {
      // Null tells the filter service this entry is not handled, so the entry's own operator
      // applies; for "category" the operator is ignored and titles are compared for equality.
      if (filterEntry.Name != "category")
      {
        return null;
      }

      var ids = _data.Query<Category>().Where(x => x.Title == filterEntry.Value).Select(x => x.Id).ToList();
      return queryable.Where(x => ids.Contains(x.CategoryId));
    }
  }
}

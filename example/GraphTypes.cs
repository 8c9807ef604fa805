/*
 * Declares the example's GraphQL types: a product output type with a category field, an automatic
 * category type with a products field, a root query built from the service's annotated methods,
 * and the schema that uses it. Related entities come from the request-scoped batch loader, so
 * lookups for many parents in one request are collected under a named batch and resolved together.
 */
using GraphQL.Types;
using Sellaro.AspNetCore.GraphQL;
using Sellaro.AspNetCore.GraphQL.Query;
using Sellaro.AspNetCore.GraphQL.Utility;

namespace Example
{
  public class ProductGraphType : ResultGraphObjectType<Product>
  {
    public ProductGraphType(ObjectGraphTypeBuilder objectGraphTypeBuilder) : base(objectGraphTypeBuilder)
    {
      Field<CategoryGraphType>("category").Resolve(ctx =>
      {
        var loader = ctx.RequestServices!.ResolveGraphQLLoader<IGqlEntityLoader>();
        return loader.LoadBatchAsync(ctx.Source.CategoryId, "categoryById",
          loader.Loader.LoadByIdAsync<int, Category>(x => x.Id));
      });
    }
  }

  public class CategoryGraphType : AutoObjectGraphType<Category>
  {
    public CategoryGraphType(ObjectGraphTypeBuilder objectGraphTypeBuilder) : base(objectGraphTypeBuilder)
    {
      Field<ListGraphType<ProductGraphType>>("products").Resolve(ctx =>
      {
        var loader = ctx.RequestServices!.ResolveGraphQLLoader<IGqlEntityLoader>();
        // Groups products by CategoryId, so each category gets a list; for category 1 that is
        // Apple and Banana.
        return loader.LoadCollectionBatchAsync(ctx.Source.Id, "productsByCategoryId",
          loader.Loader.LoadLookupByIdAsync<int, Product>(x => x.CategoryId));
      });
    }
  }

  public class QueryGraphType : ObjectGraphType
  {
    public QueryGraphType(ObjectGraphTypeBuilder objectGraphTypeBuilder)
    {
      objectGraphTypeBuilder.AddAnnotationMethods(this, typeof(ProductService), objectGraphTypeBuilder.HttpContextAccessor);
    }
  }

  public class ExampleSchema : Schema
  {
    public ExampleSchema(System.IServiceProvider services, QueryGraphType query) : base(services)
    {
      Query = query;
    }
  }
}

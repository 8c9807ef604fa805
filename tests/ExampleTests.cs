/*
 * Runs the example back end in memory and posts GraphQL requests to it, checking the JSON answers
 * for generated and excluded fields, errors from service methods, paging and sorting, dynamic
 * fetch filters, batch-loaded relations and enum input. Post feeds each test, and ErrorPath reads
 * which root field failed.
 */
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc.Testing;
using Xunit;

namespace Sellaro.AspNetCore.GraphQL.Tests
{
  /// <summary>
  /// Each job through the example back end, started in memory.
  /// </summary>
  public class ExampleTests : IClassFixture<WebApplicationFactory<Program>>
  {
    private readonly HttpClient _client;

    public ExampleTests(WebApplicationFactory<Program> factory)
    {
      _client = factory.CreateClient();
    }

    /// <summary>
    /// The body is parsed whatever the status code, so answers carrying errors can be inspected
    /// too.
    /// </summary>
    private async Task<JsonElement> Post(string query, object variables = null)
    {
      var response = await _client.PostAsJsonAsync("/graphql", new { query, variables });
      return JsonDocument.Parse(await response.Content.ReadAsStringAsync()).RootElement;
    }

    private static string[] Names(JsonElement list) =>
      list.EnumerateArray().Select(x => x.GetProperty("name").GetString()).ToArray();

    /// <summary>
    /// Reads the first segment of the first error's path, which is the root field that failed.
    /// </summary>
    private static string ErrorPath(JsonElement result) =>
      result.GetProperty("errors")[0].GetProperty("path")[0].GetString();

    [Fact]
    public async Task AutoOutputTypeHasFormattedFieldsAndHonoursAttributes()
    {
      // price_fmt is a generated field using Price's display format, so 3.5 comes out as "3.50".
      var product = (await Post("{ product(id: 1) { name price price_fmt } }")).GetProperty("data").GetProperty("product");
      Assert.Equal("Apple", product.GetProperty("name").GetString());
      Assert.Equal("3.50", product.GetProperty("price_fmt").GetString());

      var schema = await Post("{ __type(name: \"Product\") { fields { name type { kind } } } }");
      var fields = schema.GetProperty("data").GetProperty("__type").GetProperty("fields").EnumerateArray().ToList();
      // Secret carries the exclusion attribute, so it has no field; Name is required and so
      // non-null.
      Assert.DoesNotContain(fields, x => x.GetProperty("name").GetString() == "secret");
      Assert.Equal("NON_NULL", fields.Single(x => x.GetProperty("name").GetString() == "name").GetProperty("type").GetProperty("kind").GetString());
    }

    [Fact]
    public async Task ServiceMethodTakesArgumentsAndReportsErrors()
    {
      // No product has id 99, so the service's lookup fails and the error points at the product
      // field.
      Assert.Equal("product", ErrorPath(await Post("{ product(id: 99) { name } }")));

      var root = await Post("{ __schema { queryType { name } } }");
      Assert.Equal("QueryGraphType", root.GetProperty("data").GetProperty("__schema").GetProperty("queryType").GetProperty("name").GetString());
    }

    [Fact]
    public async Task PagedQueryCountsSortsAndPages()
    {
      // "e" matches Apple and Cherry, so count is 2 despite the page size of 1; sorted by price
      // descending, the first page holds Cherry.
      var products = (await Post("{ products(name: \"e\") { count list(pageInfo: {pageIndex: 1, pageSize: 1, sorts: [\"Price desc\"]}) { name } } }"))
        .GetProperty("data").GetProperty("products");
      Assert.Equal(2, products.GetProperty("count").GetInt64());
      Assert.Equal(new[] { "Cherry" }, Names(products.GetProperty("list")));

      var all = await Post("{ products(name: \"an\") { list { name } } }");
      Assert.Equal(new[] { "Banana" }, Names(all.GetProperty("data").GetProperty("products").GetProperty("list")));

      // The stray parenthesis makes the sort invalid, so the request fails at the products field.
      var badSort = await Post("{ products { list(pageInfo: {pageIndex: 1, pageSize: 1, sorts: [\"Price) desc\"]}) { name } } }");
      Assert.Equal("products", ErrorPath(badSort));
    }

    /// <summary>
    /// Sends one filter entry as a variable; sorts is pasted into the query text, so callers pass
    /// already quoted strings and the default gives an empty list.
    /// </summary>
    private async Task<JsonElement> Fetch(string name, string op, string value, string sorts = "")
    {
      return await Post("query($f: [GqlDynamicFetchFilterEntry]) { fetchProducts(input: {pageIndex: 1, pageSize: 10, sorts: [" + sorts + "], filter: $f}) { count list { name } } }",
        new { f = new[] { new { name, op, value } } });
    }

    [Fact]
    public async Task DynamicFetchFiltersSortsAndUsesCustomFilters()
    {
      // Lowercase "price" still reaches the Price property; Apple and Cherry pass and come out in
      // descending name order.
      var fetched = (await Fetch("price", ">", "2", "\"Name desc\"")).GetProperty("data").GetProperty("fetchProducts");
      Assert.Equal(2, fetched.GetProperty("count").GetInt64());
      Assert.Equal(new[] { "Cherry", "Apple" }, Names(fetched.GetProperty("list")));

      // The custom category filter maps the title Berry to category 2, leaving only Cherry.
      var berries = (await Fetch("category", "=", "Berry")).GetProperty("data").GetProperty("fetchProducts");
      Assert.Equal(new[] { "Cherry" }, Names(berries.GetProperty("list")));

      Assert.Equal("fetchProducts", ErrorPath(await Fetch("price", "~", "2")));
    }

    [Fact]
    public async Task RelatedEntitiesAreBatchLoaded()
    {
      // Each product's category is resolved through the batch loader, and the titles follow the
      // data order of the products.
      var products = (await Post("{ products { list { category { title } } } }")).GetProperty("data").GetProperty("products").GetProperty("list");
      Assert.Equal(new[] { "Fruit", "Fruit", "Berry" }, products.EnumerateArray().Select(x => x.GetProperty("category").GetProperty("title").GetString()));

      var category = (await Post("{ product(id: 3) { category { products { name } } } }")).GetProperty("data").GetProperty("product").GetProperty("category");
      Assert.Equal(new[] { "Cherry" }, Names(category.GetProperty("products")));
    }

    [Fact]
    public async Task EnumTakesNamesAndNumbers()
    {
      var red = await Post("{ productsByColor(color: RED) { name } }");
      Assert.Equal(new[] { "Apple", "Cherry" }, Names(red.GetProperty("data").GetProperty("productsByColor")));

      // The enum also accepts its number through a variable: 3 is Yellow, which only Banana has.
      var yellow = await Post("query($c: Color) { productsByColor(color: $c) { name } }", new { c = 3 });
      Assert.Equal(new[] { "Banana" }, Names(yellow.GetProperty("data").GetProperty("productsByColor")));
    }
  }
}

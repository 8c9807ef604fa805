/*
 * Tests the dynamic fetch pieces directly on three in-memory rows: one filter entry applied alone,
 * how entry names are cleaned, how a custom filter takes precedence, and how the output counts,
 * sorts and pages or rejects bad sorts.
 */
using System;
using System.Linq;
using Sellaro.AspNetCore.GraphQL.GqlDynamicFetch;
using Xunit;

namespace Sellaro.AspNetCore.GraphQL.Tests
{
  public class DynamicFetchTests
  {
    public class Row
    {
      public int Id { get; set; }
      public string Name { get; set; }
      public decimal Price { get; set; }
      public int? Rank { get; set; }
    }

    private static readonly IQueryable<Row> Rows = new[]
    {
      new Row { Id = 1, Name = "Apple", Price = 3.5m, Rank = 2 },
      new Row { Id = 2, Name = "Banana", Price = 1.25m },
      new Row { Id = 3, Name = "Cherry", Price = 7m, Rank = 1 },
    }.AsQueryable();

    private static int[] Ids(IQueryable<Row> rows) => rows.Select(x => x.Id).ToArray();

    /// <summary>
    /// Values stays null unless extra strings are given, so single-value entries carry just Value.
    /// </summary>
    private static GqlDynamicFetchFilterEntry Entry(string name, string op, string value, params string[] values) =>
      new GqlDynamicFetchFilterEntry { Name = name, Op = op, Value = value, Values = values.Length > 0 ? values : null };

    [Fact]
    public void EntryFiltersByOperator()
    {
      // Value text is converted to the property's type: Price > 2 keeps 3.5 and 7, which are rows
      // 1 and 3.
      Assert.Equal(new[] { 1, 3 }, Ids(Entry("Price", ">", "2").Filter(Rows)));
      Assert.Equal(new[] { 2 }, Ids(Entry("Price", "<", "2").Filter(Rows)));
      Assert.Equal(new[] { 2 }, Ids(Entry("Name", "=", "Banana").Filter(Rows)));
      Assert.Equal(new[] { 1, 3 }, Ids(Entry("Id", "in", null, "1", "3").Filter(Rows)));
      // Banana's null Rank matches nothing, so only Cherry with Rank 1 remains.
      Assert.Equal(new[] { 3 }, Ids(Entry("Rank", "in", null, "1").Filter(Rows)));
      Assert.Equal(new[] { 2 }, Ids(Entry("Name", "like", "nan").Filter(Rows)));
      Assert.Throws<NotSupportedException>(() => Entry("Name", "!=", "x").Filter(Rows));
    }

    [Fact]
    public void EntryNameKeepsOnlyLettersAndDots()
    {
      // Everything but letters and dots is dropped, so "Owner_1.Name) = 1;" becomes "Owner.Name".
      Assert.Equal("Owner.Name", Entry("Owner_1.Name) = 1;", "=", "x").GetName());
    }

    private class Custom : IGqlDynamicFetchFilter<Row>
    {
      public IQueryable<Row> DoFilter(IQueryable<Row> queryable, GqlDynamicFetchFilterEntry filterEntry) =>
        filterEntry.Name == "cheap" ? queryable.Where(x => x.Price < 2) : null;
    }

    /// <summary>
    /// Throws if consulted; the test shows that when the first filter returns null, the entry's own
    /// operator is used and this one is never called.
    /// </summary>
    private class Never : IGqlDynamicFetchFilter<Row>
    {
      public IQueryable<Row> DoFilter(IQueryable<Row> queryable, GqlDynamicFetchFilterEntry filterEntry) =>
        throw new InvalidOperationException("only the first filter is consulted");
    }

    [Fact]
    public void FirstCustomFilterWinsElseEntryFilters()
    {
      var filter = new GqlDynamicFetchFilter<Row>(new IGqlDynamicFetchFilter<Row>[] { new Custom(), new Never() });

      Assert.Equal(new[] { 2 }, Ids(filter.Filter(Rows, Entry("cheap", "=", null))));
      Assert.Equal(new[] { 3 }, Ids(filter.Filter(Rows, Entry("Id", "=", "3"))));
    }

    [Fact]
    public void OutputCountsAllAndSortsThePage()
    {
      // PageIndex 1 is the first page; Count covers all three rows, and the page holds Price 7
      // then 3.5, which are ids 3 and 1.
      var output = GqlDynamicFetchOutput<Row>.Create(Rows,
        new GqlDynamicFetchInput { PageIndex = 1, PageSize = 2, Sorts = new[] { "Price desc" } });

      Assert.Equal(3, output.Count);
      Assert.Equal(new[] { 3, 1 }, output.List.Select(x => x.Id));
    }

    /// <summary>
    /// An unknown property, an unknown direction and a path through a member that lacks the next
    /// part are all rejected.
    /// </summary>
    [Theory]
    [InlineData("Weight")]
    [InlineData("Name sideways")]
    [InlineData("Name.Length.Foo")]
    public void OutputRejectsBadSorts(string sort)
    {
      Assert.Throws<ArgumentException>(() => GqlDynamicFetchOutput<Row>.Create(Rows,
        new GqlDynamicFetchInput { PageIndex = 1, PageSize = 2, Sorts = new[] { sort } }));
    }
  }
}

/*
 * Tests the entity loader's two batch functions over three items, built without dependency
 * injection: loading by id gives one entity per key found, and loading a lookup groups several
 * entities under each key.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace Sellaro.AspNetCore.GraphQL.Tests
{
  public class EntityLoaderTests
  {
    public class Item
    {
      public int Id { get; set; }
      public int GroupId { get; set; }
    }

    public class Rows : IGplQueryProvider
    {
      private readonly List<Item> _items = new List<Item>
      {
        new Item { Id = 1, GroupId = 10 }, new Item { Id = 2, GroupId = 10 }, new Item { Id = 3, GroupId = 20 },
      };

      public IQueryable<TEntity> Query<TEntity>() where TEntity : class => _items.OfType<TEntity>().AsQueryable();
    }

    private readonly IGqlEntityLoader _loader = new GqlEntityLoaderImpl<Rows>(new Rows());

    [Fact]
    public async Task LoadByIdGivesOneEntityPerKnownKey()
    {
      var load = _loader.LoadByIdAsync<int, Item>(x => x.Id);

      // Key 99 matches no item and is left out of the result rather than mapped to null.
      var result = await load(new[] { 1, 3, 99 }, CancellationToken.None);

      Assert.Equal(new[] { 1, 3 }, result.Keys.OrderBy(x => x));
      Assert.Equal(3, result[3].Id);
    }

    [Fact]
    public async Task LoadLookupByIdGroupsSeveralPerKey()
    {
      var load = _loader.LoadLookupByIdAsync<int, Item>(x => x.GroupId);

      var result = await load(new[] { 10, 20 }, CancellationToken.None);

      // Group 10 holds items 1 and 2 in list order.
      Assert.Equal(new[] { 1, 2 }, result[10].Select(x => x.Id));
      Assert.Equal(new[] { 3 }, result[20].Select(x => x.Id));
    }
  }
}

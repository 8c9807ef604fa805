/*
 * Holds a fixed set of categories and products in one in-memory list and serves typed queries over
 * it by picking out the rows of the requested type. Product's attributes steer its exported
 * fields: Name is required, Price gets a two-decimal display format and Secret is left out.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Sellaro.AspNetCore.GraphQL;
using Sellaro.GraphQL;

namespace Example
{
  public enum Color
  {
    Red = 1,
    Green = 2,
    Yellow = 3,
  }

  public class Category
  {
    public int Id { get; set; }
    public string Title { get; set; }
  }

  public class Product
  {
    public int Id { get; set; }
    [Required] public string Name { get; set; }
    [DisplayFormat(DataFormatString = "{0:0.00}")] public decimal Price { get; set; }
    public Color Color { get; set; }
    public int CategoryId { get; set; }
    [GraphQLExclude] public string Secret { get; set; }
  }

  /// <summary>
  /// The back end's data, held in memory.
  /// </summary>
  public class ExampleData : IGplQueryProvider
  {
    /// <summary>
    /// Rows of different types share this list, so Query&lt;Category&gt;() yields the two
    /// categories and Query&lt;Product&gt;() the three products, whose CategoryId values match
    /// Category Ids.
    /// </summary>
    private readonly List<object> _rows = new List<object>
    {
      new Category { Id = 1, Title = "Fruit" },
      new Category { Id = 2, Title = "Berry" },
      new Product { Id = 1, Name = "Apple", Price = 3.5m, Color = Color.Red, CategoryId = 1, Secret = "a" },
      new Product { Id = 2, Name = "Banana", Price = 1.25m, Color = Color.Yellow, CategoryId = 1, Secret = "b" },
      new Product { Id = 3, Name = "Cherry", Price = 7m, Color = Color.Red, CategoryId = 2, Secret = "c" },
    };

    public IQueryable<TEntity> Query<TEntity>() where TEntity : class => _rows.OfType<TEntity>().AsQueryable();
  }
}

/*
 * Tests the type-mapping helpers without a server: which graph type each property or type maps to,
 * when a method parameter counts as required, which properties each exclusion rule drops, TimeSpan
 * conversion, and enum parsing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;
using GraphQL.Types;
using GraphQLParser.AST;
using Sellaro.AspNetCore.GraphQL.Utility;
using Sellaro.GraphQL;
using Xunit;

namespace Sellaro.AspNetCore.GraphQL.Tests
{
  public class GraphTypeTests
  {
    public enum Color { Red = 1, Green = 2 }

    public class Other
    {
      public int Id { get; set; }
    }

    public class Sample
    {
      [Required] public string Name { get; set; }
      public DateTime At { get; set; }
      [DataType(DataType.Date)] public DateTime Day { get; set; }
      public Color Color { get; set; }
      public byte[] Data { get; set; }
      public int[] Numbers { get; set; }
      public List<int> NumberList { get; set; }
      public string[] Tags { get; set; }
      public Guid? Key { get; set; }
      public Other Child { get; set; }
      [GraphQLProperty] public Other Forced { get; set; }
      [GraphQLExclude] public int Hidden { get; set; }
    }

    /// <summary>
    /// The required flag comes from the property, so [Required] on Name yields a non-null string.
    /// </summary>
    private static Type Output(string name)
    {
      var property = typeof(Sample).GetProperty(name)!;
      return property.GetOutputGraphObjectType(property.PropertyType, property.IsRequired());
    }

    [Fact]
    public void MembersMapToGraphTypes()
    {
      Assert.Equal(typeof(NonNullGraphType<StringGraphType>), Output("Name"));
      Assert.Equal(typeof(DateTimeGraphType), Output("At"));
      // The Date data type switches a DateTime from DateTimeGraphType to DateGraphType.
      Assert.Equal(typeof(DateGraphType), Output("Day"));
      Assert.Equal(typeof(SellaroEnumerationGraphType<Color>), Output("Color"));
      // A byte array maps to one byte type, not to a list, while the int array and int list become
      // lists of their element type.
      Assert.Equal(typeof(ByteGraphType), Output("Data"));
      Assert.Equal(typeof(ListGraphType<IntGraphType>), Output("Numbers"));
      Assert.Equal(typeof(ListGraphType<IntGraphType>), Output("NumberList"));
      Assert.Equal(typeof(AutoObjectGraphType<Other>), Output("Child"));
      Assert.Equal(typeof(ListGraphType<AutoInputObjectGraphType<Other>>), typeof(List<Other>).GetInputGraphObjectType(false));
      Assert.Equal(typeof(NonNullGraphType<DecimalGraphType>), typeof(decimal).GetInputGraphObjectType(true));
    }

    private static void Parameters(int number, int? nullable, string text, int defaulted = 1) { }

    [Fact]
    public void ParameterRequiredOnlyForPlainValueTypes()
    {
      var parameters = typeof(GraphTypeTests).GetMethod(nameof(Parameters), BindingFlags.NonPublic | BindingFlags.Static)!
        .GetParameters();

      // Only the non-nullable int without a default is required; the nullable int, the string and
      // the defaulted int are not.
      Assert.Equal(new[] { true, false, false, false }, parameters.Select(x => x.IsRequired()));
    }

    [Fact]
    public void ExcludedPropertiesDifferForByteAndStringArrays()
    {
      // The builder drops the plain class Child and the excluded Hidden but keeps Forced;
      // FieldsContext also drops the string array Tags and the nullable Guid Key, while both keep
      // the byte array.
      Assert.Equal(new[] { "Child", "Hidden" }, ObjectGraphTypeBuilder.GetExcludeProperties(typeof(Sample)));
      Assert.Equal(new[] { "Tags", "Key", "Child", "Hidden" }, FieldsContext.GetExcludeProperties(typeof(Sample)));
    }

    [Fact]
    public void TimeSpanUsesConstantFormat()
    {
      var type = new TimeSpanGraphType();
      var value = new TimeSpan(1, 2, 3, 4);

      // The days.hours:minutes:seconds form is used both ways, and a null literal parses to null.
      Assert.Equal("1.02:03:04", type.Serialize(value));
      Assert.Equal(value, type.ParseValue("1.02:03:04"));
      Assert.Equal(value, type.ParseLiteral(new GraphQLStringValue("1.02:03:04")));
      Assert.Null(type.ParseLiteral(new GraphQLNullValue()));
    }

    [Fact]
    public void EnumAcceptsNumbersAndNames()
    {
      var type = new SellaroEnumerationGraphType<Color>();

      // A number or numeric string gives the member with that value, and a name is matched in
      // upper case.
      Assert.Equal(Color.Green, type.ParseValue(2));
      Assert.Equal(Color.Green, type.ParseValue("2"));
      Assert.Equal(Color.Red, type.ParseValue("RED"));
    }
  }
}

/*
 * Defines a GraphQL scalar that carries TimeSpan values as strings in the invariant "c" format,
 * e.g. 1.02:03:04 for one day, two hours, three minutes and four seconds.
 */
using System;
using GraphQLParser.AST;
using GraphQL.Types;

namespace Sellaro.AspNetCore.GraphQL
{
  public class TimeSpanGraphType:ScalarGraphType
  {
    public TimeSpanGraphType()
    {
      this.Name = "TimeSpan";
    }

    public override object? Serialize(object? value)
    {
      return (value as TimeSpan?)?.ToString("c");
    }

    public override object? ParseValue(object? value)
    {
      return value==null ? null : TimeSpan.Parse(value.ToString()!);
    }

    public override object? ParseLiteral(GraphQLValue value)
    {
      // Only null and string literals are accepted; other literal kinds raise the base class
      // conversion error.
      return value is GraphQLNullValue ? null : value is GraphQLStringValue s ? TimeSpan.Parse((string)s.Value) : ThrowLiteralConversionError(value);
    }
  }
}

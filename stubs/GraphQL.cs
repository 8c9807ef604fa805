// Stand-in for the maker's Sellaro.GraphQL library: the attributes that steer which properties the
// library exports.
using System;

namespace Sellaro.GraphQL
{
  /// <summary>
  /// The property is never exported.
  /// </summary>
  [AttributeUsage(AttributeTargets.Property)]
  public class GraphQLExcludeAttribute : Attribute
  {
  }

  /// <summary>
  /// The property is exported even when its type is not a simple one.
  /// </summary>
  [AttributeUsage(AttributeTargets.Property)]
  public class GraphQLPropertyAttribute : Attribute
  {
  }
}

// Stand-in for the maker's Sellaro.Utility library: the string and type helpers the library calls.
using System;

namespace Sellaro.Utility
{
  public static class StringExtensions
  {
    /// <summary>
    /// Compares two strings ignoring case; with trim, surrounding white space is ignored too.
    /// </summary>
    public static bool EqualsIgnoreCase(this string value, string other, bool trim)
    {
      return string.Equals(trim ? value?.Trim() : value, trim ? other?.Trim() : other,
        StringComparison.OrdinalIgnoreCase);
    }
  }

  public static class TypeUtility
  {
    /// <summary>
    /// The closed generic type of genericDefinition that type is or derives from, else null.
    /// </summary>
    public static Type GetGenericType(Type type, Type genericDefinition)
    {
      for (var t = type; t != null; t = t.BaseType)
      {
        if (t.IsGenericType && t.GetGenericTypeDefinition() == genericDefinition)
        {
          return t;
        }
      }

      return null;
    }
  }
}

/*
 * Options for ObjectGraphTypeBuilder.AddFields: names to exclude and whether properties must be
 * readable or writable.
 */
namespace Sellaro.AspNetCore.GraphQL.Utility
{
    public class AddFieldsSettings
    {
      public string[] ExcludedProperties
      {
        get;
        set;
      }

      public bool PropertyMustCanWrite
      {
        get;
        set;
      }

      public bool PropertyMustCanRead { get; set; } = true;
    }
}

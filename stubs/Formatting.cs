// Stand-in for the maker's Sellaro.Formatting library: the formatter contracts the library calls,
// and one small factory a back end registers, which formats properties carrying
// [DisplayFormat(DataFormatString = ...)].
using System;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Reflection;

namespace Sellaro.Formatting
{
  public class FormattingContext
  {
    public object Value { get; set; }

    public string PropertyName { get; set; }

    /// <summary>
    /// The object that holds the property.
    /// </summary>
    public object Target { get; set; }
  }

  public interface IValueFormatter
  {
    string Format(FormattingContext context);
  }

  public interface IValueFormatterFactory
  {
    /// <summary>
    /// Null when the property has no formatter.
    /// </summary>
    IValueFormatter CreateValueFormatter(PropertyInfo propertyInfo);
  }

  public class DisplayFormatValueFormatterFactory : IValueFormatterFactory
  {
    public IValueFormatter CreateValueFormatter(PropertyInfo propertyInfo)
    {
      var format = propertyInfo.GetCustomAttribute<DisplayFormatAttribute>()?.DataFormatString;
      return format == null ? null : new DisplayFormatValueFormatter(format);
    }

    private class DisplayFormatValueFormatter : IValueFormatter
    {
      private readonly string _format;

      public DisplayFormatValueFormatter(string format)
      {
        _format = format;
      }

      public string Format(FormattingContext context)
      {
        return context.Value == null ? null : string.Format(CultureInfo.InvariantCulture, _format, context.Value);
      }
    }
  }
}

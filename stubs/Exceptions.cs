// Stand-in for the maker's Sellaro core library: the exceptions the library throws.
using System;

namespace Sellaro
{
  /// <summary>
  /// A declaration or input that breaks a rule.
  /// </summary>
  public class SellaroValidationException : Exception
  {
    public SellaroValidationException(string message) : base(message)
    {
    }
  }

  /// <summary>
  /// An internal failure.
  /// </summary>
  public class SellaroFaultException : Exception
  {
    public SellaroFaultException(string message) : base(message)
    {
    }

    public SellaroFaultException(string message, Exception innerException) : base(message, innerException)
    {
    }
  }
}

// Stand-in for the maker's Sellaro.Linq.Expressions library: the expression helper the library calls.
using System.Linq.Expressions;
using System.Reflection;

namespace Sellaro.Linq.Expressions
{
  public static class ExpressionExtensions
  {
    /// <summary>
    /// The member of a plain member access such as x.Id, else null.
    /// </summary>
    public static MemberInfo GetMemberInfo(this Expression expression)
    {
      return (expression as MemberExpression)?.Member;
    }
  }
}

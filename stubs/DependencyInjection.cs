// Stand-in for the maker's Sellaro.DependencyInjection library: the marker interfaces that the
// library's classes carry. They only mark the intended lifetime; the back end registers the classes.
namespace Sellaro.DependencyInjection
{
  public interface IScopedDependency
  {
  }

  public interface ISingletonDependency
  {
  }
}

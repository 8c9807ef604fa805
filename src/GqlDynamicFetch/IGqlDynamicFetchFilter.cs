/*
 * Extension point for an entity type's own filtering; returning null defers to the entry's default
 * operator handling.
 */
using System.Linq;



namespace Sellaro.AspNetCore.GraphQL.GqlDynamicFetch

{

    public interface IGqlDynamicFetchFilter<T>

    {

        IQueryable<T> DoFilter(IQueryable<T> queryable, GqlDynamicFetchFilterEntry filterEntry);

    }

}

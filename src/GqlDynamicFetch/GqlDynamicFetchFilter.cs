/*
 * Applies one dynamic-fetch filter entry to an entity query. This scoped service receives every
 * registered IGqlDynamicFetchFilter<T> for the entity type and lets the first one build the
 * filtered query. It falls back to the entry's own operator-based filtering when no filter is
 * registered or the first one returns null.
 */
using Sellaro.DependencyInjection;



using System.Collections.Generic;

using System.Linq;



namespace Sellaro.AspNetCore.GraphQL.GqlDynamicFetch

{

    public class GqlDynamicFetchFilter<T> : IScopedDependency

    {

        private readonly IEnumerable<IGqlDynamicFetchFilter<T>> _filters;



        public GqlDynamicFetchFilter(IEnumerable<IGqlDynamicFetchFilter<T>> filters)
        {

            _filters = filters;

        }



        public IQueryable<T> Filter(IQueryable<T> queryable, GqlDynamicFetchFilterEntry fetchFilterEntry)
        {

            var list = _filters.ToList();

            if (list.Count > 0)

            {

                var f = list.First();

                var result = f.DoFilter(queryable, fetchFilterEntry);

                if (result != null)

                {

                    return result;

                }

            }



            return fetchFilterEntry.Filter(queryable);

        }

    }

}

/*
 * Builds batch-loading delegates from a key selector on the entity. Each delegate loads entities
 * for many keys at once, as a dictionary with one entity per key or as a lookup with many per key.
 */
using System;

using System.Collections.Generic;

using System.Linq;

using System.Linq.Expressions;

using System.Threading;

using System.Threading.Tasks;



namespace Sellaro.AspNetCore.GraphQL

{

    public interface IGqlEntityLoader

    {

        Func<IEnumerable<TKey>, CancellationToken, Task<IDictionary<TKey, TEntity>>> LoadByIdAsync<TKey, TEntity>(Expression<Func<TEntity, TKey>> property) where TEntity : class;



        Func<IEnumerable<TKey>, CancellationToken, Task<ILookup<TKey, TEntity>>> LoadLookupByIdAsync<TKey, TEntity>(Expression<Func<TEntity, TKey>> property) where TEntity : class;
    }

}

/*
 * Pairs an application loader with the GraphQL DataLoader context so resolvers can batch key
 * lookups. Each call registers or reuses a named batch loader in the current data-loader context
 * and queues one key on it. Keys queued under the same loaderKey in that context are fetched
 * together through a single call of the supplied delegate. The result is either a dictionary with
 * one value per key or a lookup with many values per key.
 */
using GraphQL;
using GraphQL.DataLoader;

using System.Collections.Generic;

using System.Linq;

using System.Threading;

using System.Threading.Tasks;



namespace Sellaro.AspNetCore.GraphQL.Utility
{

    public class GraphQLLoaderHelper<TLoader>
    {

        private readonly TLoader _loader;

        private readonly IDataLoaderContextAccessor _dataLoaderContextAccessor;



        public GraphQLLoaderHelper(TLoader loader, IDataLoaderContextAccessor dataLoaderContextAccessor)
        {

            _loader = loader;

            _dataLoaderContextAccessor = dataLoaderContextAccessor;

        }



        public TLoader Loader => _loader;



        public IDataLoaderResult<TReturnType> LoadBatchAsync<TKey, TReturnType>(in TKey key,

            string loaderKey,

            System.Func<IEnumerable<TKey>, CancellationToken, Task<IDictionary<TKey, TReturnType>>> load)

        {

            // GetOrAdd is keyed by loaderKey, so once a loader exists under that name, a delegate
            // passed on a later call is not used.
            var batchLoader = _dataLoaderContextAccessor.Context.GetOrAddBatchLoader<TKey, TReturnType>(loaderKey, load);

            return batchLoader.LoadAsync(key);

        }



        public IDataLoaderResult<IEnumerable<TReturnType>> LoadCollectionBatchAsync<TKey, TReturnType>(in TKey key,

            string loaderKey,

            System.Func<IEnumerable<TKey>, CancellationToken, Task<ILookup<TKey, TReturnType>>> load)

        {

            var batchLoader = _dataLoaderContextAccessor.Context.GetOrAddCollectionBatchLoader<TKey, TReturnType>(loaderKey, load);

            return batchLoader.LoadAsync(key);

        }

    }

}

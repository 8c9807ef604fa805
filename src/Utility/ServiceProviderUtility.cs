/*
 * Extension that resolves TLoader and the DataLoader context accessor from the provider and
 * combines them into a GraphQLLoaderHelper. GetRequiredService throws if either service is not
 * registered.
 */
using GraphQL.DataLoader;

using Microsoft.Extensions.DependencyInjection;



using System;



namespace Sellaro.AspNetCore.GraphQL.Utility

{

    public static class ServiceProviderUtility
    {

        public static GraphQLLoaderHelper<TLoader> ResolveGraphQLLoader<TLoader>(this IServiceProvider sp)
        {

            var loader = sp.GetRequiredService<TLoader>();

            var dataLoaderContextAccessor = sp.GetRequiredService<IDataLoaderContextAccessor>();

            return new GraphQLLoaderHelper<TLoader>(loader, dataLoaderContextAccessor);

        }

    }

}

/*
 * Exposes the GraphQL settings and the service collection to code that configures GraphQL
 * registration.
 */
namespace Microsoft.Extensions.DependencyInjection

{

    public interface IGraphQLObjectBuilder

    {

        Sellaro.AspNetCore.GraphQL.GraphQLSettings<global::GraphQL.Types.ISchema> Settings { get; }

        IServiceCollection Services { get; }

    }

}

/*
 * Gives each generic input graph type its CLR type's name and hands it to
 * ObjectGraphTypeBuilder.AddFields; GraphQLSettings has no members yet.
 */
using GraphQL;
using GraphQL.Types;

namespace Sellaro.AspNetCore.GraphQL {
    public class AutoInputObjectGraphType<T> : InputObjectGraphType<T> {

        public AutoInputObjectGraphType(ObjectGraphTypeBuilder objectGraphTypeBuilder) {
            Name = typeof(T).Name;
            objectGraphTypeBuilder.AddFields(this);
        }
    }

    public class GraphQLSettings<TSchema> {

        public GraphQLSettings() {
        }
    }
}

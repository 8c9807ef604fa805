/*
 * Wraps a delegate that fetches an argument by its expected type and key. GetArgument forwards
 * both to the delegate, and the result may be null.
 */
using System;



namespace Sellaro.AspNetCore.GraphQL.Query

{

    public class GraphQLMethodCallContextWarpper

    {

        private readonly Func<Type, string, object?> _argumentGetter;



        public object? GetArgument(Type argumentType, string key)
        {

            return _argumentGetter.Invoke(argumentType, key);

        }



        public GraphQLMethodCallContextWarpper(Func<Type, string, object?> argumentGetter)
        {

            _argumentGetter = argumentGetter;

        }

    }

}

/*
 * Builds a GraphQL object type named after a query method, with two fields over that method. The
 * "list" field takes an optional pageInfo argument and resolves through ToPagedFieldResolver to a
 * list of TGraphType. The "count" field resolves through CountFieldResolver to an unsigned long.
 * Each resolver receives the same MethodInfo, so the method runs once for each of these fields
 * that a request selects.
 */
using GraphQL.Types;



using Microsoft.AspNetCore.Http;



using Sellaro.AspNetCore.GraphQL.Utility;

using System;

using System.Reflection;



namespace Sellaro.AspNetCore.GraphQL.Query

{

    public class QueryableGraphObjectType<TEntity, TGraphType> : ObjectGraphType<object>

    {

        private readonly MethodInfo _methodInfo;



        public QueryableGraphObjectType(IHttpContextAccessor httpContextAccessor, MethodInfo methodInfo, Microsoft.Extensions.Logging.ILoggerFactory loggerFactory)

        {

            _methodInfo = methodInfo;



            Name = _methodInfo.Name ?? "";

            AddField(new FieldType

            {

                Type = typeof(ListGraphType<>).MakeGenericType(typeof(TGraphType)),

                Name = "list",

                Arguments = new QueryArguments(new QueryArgument<AutoInputObjectGraphType<PageInfo>>

                {

                    Name = "pageInfo"

                }),

                Resolver = new ToPagedFieldResolver<TEntity>(httpContextAccessor, _methodInfo, loggerFactory)

            });



            this.AddField(new FieldType

            {

                Type = typeof(ULongGraphType), Name = "count", Resolver = new CountFieldResolver<TEntity>(httpContextAccessor, _methodInfo, loggerFactory),

            });

        }

    }

}

/*
 * Resolves a count field. The base method-call resolver runs the underlying method, and when that
 * yields an IQueryable of the result type, the query is counted with LongCount. Any other result
 * passes through unchanged. Failures are logged with the request's logger and rethrown.
 */
using System.Linq;

using System.Reflection;



using GraphQL;



using Microsoft.AspNetCore.Http;

using Microsoft.Extensions.Logging;



using Sellaro.AspNetCore.GraphQL.Utility;



using System;

using Microsoft.Extensions.DependencyInjection;



namespace Sellaro.AspNetCore.GraphQL.Query

{

    public class CountFieldResolver<TResult> : MethodCallFieldResolver

    {

        private readonly IHttpContextAccessor _httpContextAccessor;



        public CountFieldResolver(IHttpContextAccessor httpContextAccessor, MethodInfo methodInfo, ILoggerFactory loggerFactory)

            : base(httpContextAccessor, methodInfo, loggerFactory)
        {

            _httpContextAccessor = httpContextAccessor;

        }



        public override object? Resolve(IResolveFieldContext context)
        {

            // The logger comes from the current request's services, so an active HttpContext is
            // required.
            var logger = _httpContextAccessor.HttpContext.RequestServices.GetRequiredService<ILogger<CountFieldResolver<TResult>>>();



            try

            {

                var result = base.Resolve(context);

                if (result is IQueryable<TResult> queryable)

                {

                    // LongCount returns a long; the count field declares it as ULongGraphType.
                    return queryable.LongCount();

                }



                return result;

            }

            catch (Exception ex)

            {

                logger.LogError(ex, "fail to count query");



                throw;

            }

        }

    }

}

/*
 * Resolves a list field. The base method-call resolver runs the method, and an IQueryable of the
 * result type is then sorted and paged from the pageInfo argument before being materialised with
 * ToList. Other results pass through unchanged. Without pageInfo the whole query is listed. Errors
 * are logged and rethrown.
 */
using GraphQL;



using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;



using Sellaro.AspNetCore.GraphQL.Utility;



using System;

using System.Linq;

using System.Linq.Dynamic.Core;

using System.Reflection;

using System.Text.RegularExpressions;



namespace Sellaro.AspNetCore.GraphQL.Query

{

    public class ToPagedFieldResolver<TResult> : MethodCallFieldResolver

    {

        private readonly IHttpContextAccessor _httpContextAccessor;

        /// <summary>
        /// Accepts one sort clause: a dotted member path with an optional direction, for example
        /// "Customer.Name desc". Parentheses, operators or extra words fail to match.
        /// </summary>
        private static readonly Regex SortClausePattern = new Regex(
            @"^\s*[A-Za-z_][A-Za-z0-9_]*(\.[A-Za-z_][A-Za-z0-9_]*)*(\s+(asc|ascending|desc|descending))?\s*$",
            RegexOptions.Compiled | RegexOptions.IgnoreCase);



        public ToPagedFieldResolver(
            IHttpContextAccessor httpContextAccessor,
            MethodInfo methodInfo,
            ILoggerFactory loggerFactory)

            : base(httpContextAccessor, methodInfo, loggerFactory)
        {

            _httpContextAccessor = httpContextAccessor;

        }



        public override object? Resolve(IResolveFieldContext context)
        {

            var logger = _httpContextAccessor.HttpContext.RequestServices.GetRequiredService<ILogger<ToPagedFieldResolver<TResult>>>();



            try

            {

                var result = base.Resolve(context);

                if (!(result is IQueryable<TResult> queryable))

                {

                    return result;

                }



                PageInfo pageInfo = context.GetArgument<PageInfo>("pageInfo");



                if (pageInfo == null)

                {

                    return queryable.ToList();

                }



                foreach (var sort in pageInfo.Sorts)

                {

                    // Each entry passes CheckSort before reaching Dynamic LINQ; one
                    // comma-separated entry such as "Name, Id desc" forms a multi-key ordering.
                    queryable = queryable.OrderBy(CheckSort(sort));

                }



                // PageIndex is 1-based: index 3 with size 20 skips 40 rows and takes 20, and index
                // 1 skips none.
                return queryable.Skip((pageInfo.PageIndex - 1) * pageInfo.PageSize).Take(pageInfo.PageSize)

                    .ToList();

            }

            catch (Exception ex)

            {

                logger.LogError(ex, "fail to count list");



                throw;

            }

        }



        private static string CheckSort(string sort)
        {

            // The sort is split on commas and every part must match, so "Name, Id desc" passes
            // while "Name; x" throws ArgumentException.
            if (sort == null || !sort.Split(',').All(x => SortClausePattern.IsMatch(x)))

            {

                throw new ArgumentException("invalid sort: " + sort);

            }



            return sort;

        }

    }

}

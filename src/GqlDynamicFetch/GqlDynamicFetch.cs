/*
 * Pages an entity query and returns one page of rows together with the total row count, and
 * exposes that result as a GraphQL object type. Create counts the query before sorting and paging.
 * It then checks each sort string against the entity's public members, applies it through Dynamic
 * LINQ ordering and takes the requested one-based page. The graph type lets the builder add its
 * fields and then adds a "list" field resolved from the page.
 */
using GraphQL.Resolvers;
using GraphQL.Types;
using GraphQL.Types.Relay.DataObjects;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Reflection;

namespace Sellaro.AspNetCore.GraphQL.GqlDynamicFetch
{
    public class GqlDynamicFetchOutput<TEntity> where TEntity : class
    {
        public List<TEntity> List { get; set; }

        public long Count { get; set; }

        public static GqlDynamicFetchOutput<TEntity> Create(IQueryable<TEntity> query, GqlDynamicFetchInput input)
        {
            // Counting happens before Skip and Take, so Count is the total across all pages, not
            // the size of this page.
            long count = query.LongCount();

            if (input.Sorts != null)
            {
                foreach (var sort in input.Sorts)
                {
                    if (!IsSortExpression(sort))
                    {
                        throw new ArgumentException("Unsupported sort expression.", nameof(input));
                    }
                    // One sort string may hold several comma-separated clauses, such as "Name
                    // desc, Id", and these are applied in a single call.
                    query = query.OrderBy(sort);
                }
            }

            // PageIndex is one-based: PageIndex 3 with PageSize 20 skips 40 rows and takes 20.
            return new GqlDynamicFetchOutput<TEntity>
            {
                List = query.Skip((input.PageIndex - 1) * input.PageSize).Take(input.PageSize).ToList(),
                Count = count
            };
        }

        private static bool IsSortExpression(string sort)
        {
            if (string.IsNullOrWhiteSpace(sort))
            {
                return false;
            }

            foreach (var clause in sort.Split(','))
            {
                // Splitting on an empty char array splits on whitespace, so "Name  desc" gives
                // ["Name", "desc"].
                var parts = clause.Split(Array.Empty<char>(), StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length == 0 || parts.Length > 2)
                {
                    return false;
                }

                if (parts.Length == 2 &&
                    !new[] { "asc", "ascending", "desc", "descending" }.Contains(parts[1], StringComparer.OrdinalIgnoreCase))
                {
                    return false;
                }

                var type = typeof(TEntity);
                // Dotted paths are walked member by member, ignoring case, so "Customer.Name"
                // needs a public Customer property or field whose type has Name.
                foreach (var name in parts[0].Split('.'))
                {
                    var member = type.GetMember(name, MemberTypes.Property | MemberTypes.Field,
                        BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase).FirstOrDefault();
                    if (member is PropertyInfo property)
                    {
                        type = property.PropertyType;
                    }
                    else if (member is FieldInfo field)
                    {
                        type = field.FieldType;
                    }
                    else
                    {
                        return false;
                    }
                }
            }

            return true;
        }
    }


    public class GqlDynamicFetchOutputGraphType<TGraphType, TEntity> : AutoObjectGraphType<GqlDynamicFetchOutput<TEntity>>
       where TEntity : class
       where TGraphType : IGraphType
    {
        /// <summary>
        /// The type name is the entity's full name without dots plus "Fetch", so App.Models.Order
        /// gives AppModelsOrderFetch.
        /// </summary>
        public GqlDynamicFetchOutputGraphType(ObjectGraphTypeBuilder objectGraphTypeBuilder)
           : base(objectGraphTypeBuilder, typeof(TEntity).FullName.Replace(".", "") + "Fetch")
        {
            objectGraphTypeBuilder.AddFields(this);

            // The items of "list" use TGraphType and resolve directly from the page's List.
            Field<ListGraphType<TGraphType>>("list", resolve: ctx => ctx.Source.List);
        }
    }
}

/*
 * Holds one filter condition from a GraphQL request (a member name, an operator and one or many
 * string values) and turns it into a System.Linq.Dynamic.Core Where clause over any entity query.
 * Filter picks the expression text by operator. GetName strips the name before it is spliced into
 * that text, while values travel as the @0 parameter. For "in", GetValues converts the strings to
 * the matching property's type so Contains compares values of the same type.
 */
using Sellaro.Utility;

using System;

using System.Collections;

using System.Linq;

using System.Linq.Dynamic.Core;

using System.Reflection;

using System.Text.RegularExpressions;



namespace Sellaro.AspNetCore.GraphQL.GqlDynamicFetch

{

    public class GqlDynamicFetchFilterEntry

    {

        public string Name { get; set; }



        public string Op { get; set; }



        public string Value { get; set; }



        public string[] Values { get; set; }



        private object GetValues<T>()
        {

            if (Values != null)

            {

                var name = GetName();

                // Only top-level properties can match, so a dotted name such as "Order.Id" finds
                // none and the raw string array is returned instead.
                var property = typeof(T).GetProperties().FirstOrDefault(x => x.Name.EqualsIgnoreCase(name, true));

                if (property != null)

                {

                    // Nullable properties convert to their underlying type; for example, "5"
                    // becomes a boxed int 5 for an int? property.
                    var convertedValues = Values.Select(x => Convert.ChangeType(x, Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType));

                    // ToArray is invoked through reflection to produce an array typed as the
                    // property (for example int?[]) rather than a sequence of objects.
                    return typeof(GqlDynamicFetchFilterEntry)

                        .GetMethod("ToArray")

                        .MakeGenericMethod(property.PropertyType)

                        .Invoke(null, new[]

                        {

                            convertedValues

                        });

                }

                return Values;

            }



            return Value;

        }

        public static T[] ToArray<T>(IEnumerable values)
        {
            return values.OfType<T>().ToArray();
        }



        /// <summary>

        /// 删除掉 非字母和点的字符 防止SQL注入

        /// </summary>

        public string GetName()
        {

            // For example, "user_name2" becomes "username", because digits and underscores are
            // removed along with every other non-letter except the dot.
            return Regex.Replace(Name, @"[^a-zA-Z\.]", "", RegexOptions.Compiled);

        }



        public IQueryable<TEntity> Filter<TEntity>(IQueryable<TEntity> queryable)
        {

            // Op is compared exactly, so "LIKE" or "IN" reach the default case and throw.
            switch (Op)

            {

                case ">":

                    return queryable.Where(GetName() + " > @0", Value);



                case "<":

                    return queryable.Where(GetName() + " < @0", Value);



                case "=":

                    return queryable.Where(GetName() + " = @0", DeserializedValue());



                case "in":

                    // The values are the parameter and the member is the Contains argument; for
                    // example, Id in [1,2] becomes @0.Contains(Id).
                    return queryable.Where("@0.Contains(" + GetName() + ")", GetValues<TEntity>());



                case "like":

                    return queryable.Where(GetName() + ".Contains(@0)", Value);



                default:

                    throw new NotSupportedException("不支持的操作符: " + Op);

            }

        }



        private object DeserializedValue()
        {

            return Value;

        }

    }

}

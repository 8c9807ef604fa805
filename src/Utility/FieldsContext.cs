/*
 * Computes by reflection the names of a type's public properties that fall outside the shapes
 * FilterProperty accepts. FilterProperty tests attributes first, then scalars, byte[], arrays and
 * IList<> element types, in that order. The class also holds a settable excluded-name array and
 * two flags, with PropertyMustCanRead defaulting to true.
 */
using System.Linq;
using System.Reflection;
using Sellaro.GraphQL;

namespace Sellaro.AspNetCore.GraphQL.Utility {
    public class FieldsContext {
        public string[] ExcludedProperties { get; set; }

        /// <summary>
        /// Returns the rejected names, not the accepted ones; a type with no public properties
        /// yields an empty array.
        /// </summary>
        public static string[] GetExcludeProperties(System.Type type) {
            return type.GetProperties().Where(x => !FilterProperty(x)).Select(x => x.Name).ToArray();
        }

        public bool PropertyMustCanWrite { get; set; }
        /// <summary>
        /// GraphQLExcludeAttribute wins over every later test, so an excluded int property is still
        /// rejected; any property matching no rule, such as a plain class, returns false.
        /// </summary>
        private static bool FilterProperty(System.Reflection.PropertyInfo x) {
            if (x.GetCustomAttribute<GraphQLExcludeAttribute>() != null) return false;
            if (IsGqlPrimitiveType(x.PropertyType)) return true;

            if (x.PropertyType == typeof(byte[])) return true;

            if (x.GetCustomAttribute<GraphQLPropertyAttribute>() != null) return true;
            var isGraphQLArray = IsGqlArray(x);
            if (isGraphQLArray != null) return isGraphQLArray.Value;
            var isGraphQLList = IsGraphQLList(x);
            return isGraphQLList != null && isGraphQLList.Value;
        }

        private static bool IsGqlPrimitiveType(System.Type type) {
            // Unwraps Nullable<T> so int? and DateTime? count as scalars like int and DateTime.
            type = System.Nullable.GetUnderlyingType(type) ?? type;
            return type.IsPrimitive | type == typeof(System.DateTime) | type == typeof(string) |
                   type == typeof(System.TimeSpan) | type == typeof(decimal) | type.IsEnum;
        }

        private static bool? IsClass(System.Reflection.PropertyInfo propertyInfo) {
            if (!propertyInfo.PropertyType.IsClass) return null;
            return IsGqlPrimitiveType(propertyInfo.PropertyType);
        }

        private static bool? IsGqlArray(System.Reflection.PropertyInfo x) {
            if (!x.PropertyType.IsArray) return null;
            // string[] is rejected even though a lone string property is kept.
            return IsGqlPrimitiveType(x.PropertyType.GetElementType()) &&
                   x.PropertyType.GetElementType() != typeof(string);
        }

        private static bool? IsGraphQLList(System.Reflection.PropertyInfo x) {
            if (!x.PropertyType.IsGenericType) return null;
            var typeDefine = typeof(System.Collections.Generic.IList<>);
            // The assignability test catches concrete lists: List<int> has definition List<>, not
            // IList<>, but IList<int> is assignable from it, so its int element makes it kept,
            // while List<string> is rejected.
            if (typeDefine == x.PropertyType.GetGenericTypeDefinition() ||
                typeDefine.MakeGenericType(x.PropertyType.GetGenericArguments()[0]).IsAssignableFrom(x.PropertyType))
                return IsGqlPrimitiveType(x.PropertyType.GetGenericArguments()[0]) &&
                       x.PropertyType.GetGenericArguments()[0] != typeof(string);
            return null;
        }

        public bool PropertyMustCanRead { get; set; } = true;
    }
}

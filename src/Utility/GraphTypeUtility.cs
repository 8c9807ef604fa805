/*
 * Maps CLR member and parameter types to GraphQL.NET graph types and decides whether a parameter
 * or property is required. The core mapping unwraps Nullable, then checks byte arrays, enums,
 * DateTime, built-in scalars, arrays and List<T> in that order, recursing on element types.
 * Anything else is wrapped in the supplied complex type: AutoObjectGraphType for output or
 * AutoInputObjectGraphType for input. The two public wrappers add NonNullGraphType when isRequired
 * is set.
 */
using GraphQL.Types;

using GraphQL.Utilities;

using Microsoft.Extensions.DependencyInjection;



using Sellaro.AspNetCore.GraphQL.GqlDynamicFetch;

using Sellaro.Utility;



using System;

using System.Collections.Generic;


using System.ComponentModel.DataAnnotations;


using System.Reflection;



namespace Sellaro.AspNetCore.GraphQL.Utility

{
    public static class GraphTypeUtility

    {

        /// <summary>
        /// Output types use AutoObjectGraphType for complex members; isRequired wraps the result in
        /// NonNullGraphType.
        /// </summary>
        public static Type GetOutputGraphObjectType(this MemberInfo memberInfo, Type memberType, bool isRequired)
        {

            var t = GetOutputGraphObjectType(memberInfo, memberType, typeof(AutoObjectGraphType<>));

            if (isRequired)

            {

                return typeof(NonNullGraphType<>).MakeGenericType(t);

            }

            return t;

        }



        public static Type GetInputGraphObjectType(this Type parameterType, bool isRequired)
        {

            // The type itself is passed as the member, so attributes such as DataType are read
            // from the type rather than from a parameter.
            var t = GetOutputGraphObjectType(parameterType, parameterType, typeof(AutoInputObjectGraphType<>));

            if (isRequired)

            {

                return typeof(NonNullGraphType<>).MakeGenericType(t);

            }

            return t;

        }



        public static Type GetOutputGraphObjectType(MemberInfo memberInfo, Type memberType, Type complexGraphObjectType)
        {

            memberType = Nullable.GetUnderlyingType(memberType) ?? memberType;

            if (memberType == typeof(byte[]))

            {

                return typeof(ByteGraphType);

            }



            if (memberType.IsEnum)

            {

                return typeof(SellaroEnumerationGraphType<>).MakeGenericType(memberType);

            }



            if (memberType == typeof(DateTime))

            {

                // A DateTime member marked [DataType(DataType.Date)] maps to DateGraphType; any
                // other DateTime maps to DateTimeGraphType.
                if (memberInfo.GetCustomAttribute<DataTypeAttribute>()?.DataType == DataType.Date)

                {

                    return typeof(DateGraphType);

                }

                return typeof(DateTimeGraphType);

            }



            // Checked after enums and DateTime so that those keep the mappings above.
            if (SchemaTypes.BuiltInScalarMappings.TryGetValue(memberType, out var scalarType))

            {

                return scalarType;

            }



            if (memberType.IsArray)

            {

                // For example, with int?[] the recursive call unwraps the int? element and the
                // result is ListGraphType<IntGraphType>.
                var t = GetOutputGraphObjectType(memberType.GetElementType(), memberType.GetElementType(), complexGraphObjectType);



                return typeof(ListGraphType<>).MakeGenericType(t);

            }



            // Matches types for which TypeUtility.GetGenericType finds List<>; other collections
            // fall through to the complex type.
            var tGenericType = TypeUtility.GetGenericType(memberType, typeof(List<>));

            if (tGenericType != null)

            {

                var t = GetOutputGraphObjectType(tGenericType.GetGenericArguments()[0], tGenericType.GetGenericArguments()[0], complexGraphObjectType);



                return typeof(ListGraphType<>).MakeGenericType(t);

            }



            // Anything left, such as a class Order, becomes AutoObjectGraphType<Order> or its
            // input counterpart.
            return complexGraphObjectType.MakeGenericType(memberType);

        }



        /// <summary>

        /// 参数类型

        /// </summary>

        public static bool IsRequired(this ParameterInfo parameterInfo)
        {

            // [Required] is checked first; after that, a default value or Nullable<T> makes the
            // parameter optional. Only primitives, TimeSpan, DateTime, DateTimeOffset and decimal
            // without a default are required, so "int id" is required but "int id = 0" and "string
            // name" are not.
            if (parameterInfo.GetCustomAttribute<RequiredAttribute>() != null)

            {

                return true;

            }



            if (parameterInfo.HasDefaultValue)

            {

                return false;

            }



            if (Nullable.GetUnderlyingType(parameterInfo.ParameterType) != null)

            {

                return false;

            }



            var t = parameterInfo.ParameterType;

            if (t == typeof(string))

            {

                return false;

            }



            if (t.IsPrimitive || t == typeof(TimeSpan) || t == typeof(DateTime) || t == typeof(DateTimeOffset) || t == typeof(decimal))

            {

                return true;

            }



            return false;

        }



        public static bool IsRequired(this PropertyInfo propertyInfo)
        {

            if (propertyInfo.GetCustomAttribute<RequiredAttribute>() != null)

            {

                return true;

            }



            // Without [Required], a property counts as required only when its type is a
            // by-reference type.
            if (propertyInfo.PropertyType.IsByRef)

            {

                return true;

            }



            return false;

        }

    }

}

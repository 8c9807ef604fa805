/*
 * Enum graph type that handles enum values given as names, enum instances or integers. Serialize
 * passes strings to the base, returns T values unchanged, and converts other numbers through Int64
 * to T first. ParseValue turns any value whose text parses as a long into T, so "2" becomes the
 * member with value 2; anything else goes to the base.
 */
using GraphQL;

using GraphQL.Types;



using System;




namespace Sellaro.AspNetCore.GraphQL.Utility

{
    public class SellaroEnumerationGraphType<T> : EnumerationGraphType<T>

        where T : Enum

    {

        public override object? Serialize(object? value)
        {

            if (value == null)

            {

                return null;

            }



            if (value is string stringValue)

            {

                return base.Serialize(stringValue);

            }



            if (value is T item)

            {

                return item;

            }



            var longValue = Convert.ToInt64(value);



            // Enum.ToObject accepts numbers with no defined member, so 99 yields (T)99.
            var enumValue = Enum.ToObject(typeof(T), longValue);

            return base.Serialize(enumValue);

        }



        public override object? ParseValue(object? value)
        {

            if (value == null)

            {

                return null;

            }



            if (long.TryParse(value.ToString(), out var longValue))

            {

                return Enum.ToObject(typeof(T), longValue);

            }



            return base.ParseValue(value);

        }

    }

}

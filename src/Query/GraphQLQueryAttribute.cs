using System;



namespace Sellaro.AspNetCore.GraphQL.Query

{

    /// <summary>

    /// 通过method 生成graphql查询

    /// </summary>

    public class GraphQLQueryAttribute : Attribute

    {

        /// <summary>

        /// 查询名

        /// 可以不填

        /// </summary>

        public string Name { get; set; }



        /// <summary>

        /// 返回数组 类型

        /// IQuery{TResult} TResult 类型

        /// </summary>

        public Type ItemType { get; }



        /// <summary>
        /// itemType is the element type of the returned list, not the list type.
        /// </summary>
        public GraphQLQueryAttribute(Type itemType)
        {

            ItemType = itemType;

        }

    }

}

using System;



namespace Sellaro.AspNetCore.GraphQL.Query

{

    /// <summary>

    /// 通过method 生成graphql查询

    /// </summary>

    public class GraphQLAttribute : Attribute

    {

        /// <summary>

        /// 查询名

        /// 可以不填

        /// </summary>

        public string Name { get; set; }



        /// <summary>

        /// 返回类型

        /// IQuery{TResult} TResult 类型

        /// </summary>

        public Type Type { get; }



        /// <summary>
        /// type is the TResult of the IQuery{TResult} the method returns.
        /// </summary>
        public GraphQLAttribute(Type type)
        {

            Type = type;

        }

    }

}

/*
 * Paging and sorting input. ToPagedFieldResolver treats PageIndex as 1-based, and Sorts defaults
 * to an empty array.
 */
namespace Sellaro.AspNetCore.GraphQL.Query

{

    public class PageInfo

    {

        public int PageIndex { get; set; }



        public int PageSize { get; set; }



        /// <summary>

        /// 排序字段

        /// </summary>

        public string[] Sorts { get; set; } = new string[0];

    }

}

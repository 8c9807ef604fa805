/*
 * GraphQL input that adds a list of dynamic filter entries to the paging and sorting fields
 * inherited from PageInfo.
 */
using Newtonsoft.Json;
using Sellaro.AspNetCore.GraphQL.Query;
using Sellaro.GraphQL;




using System.Collections.Generic;






namespace Sellaro.AspNetCore.GraphQL.GqlDynamicFetch

{
    public class GqlDynamicFetchInput : PageInfo

    {

        [GraphQLProperty]

        public List<GqlDynamicFetchFilterEntry> Filter { get; set; }
    }

}

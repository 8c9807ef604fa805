using Newtonsoft.Json;




using System.Collections.Generic;






namespace Sellaro.AspNetCore.GraphQL.GqlDynamicFetch

{
    public class GqlDynamicFetchInput

    {

        /// <summary>
        /// The list of filter entries supplied by the client.
        /// </summary>
        [GraphQLProperty]

        public List<GqlDynamicFetchFilterEntry> Filter { get; set; }
    }

}

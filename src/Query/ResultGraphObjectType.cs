/*
 * Object type named after the entity's CLR type, whose fields ObjectGraphTypeBuilder fills in
 * using default AddFieldsSettings.
 */
using GraphQL.Types;



using Sellaro.AspNetCore.GraphQL.Utility;



namespace Sellaro.AspNetCore.GraphQL.Query

{

    public class ResultGraphObjectType<TEntity> : ObjectGraphType<TEntity>

    {

        public ResultGraphObjectType(ObjectGraphTypeBuilder objectGraphTypeBuilder)
        {

            Name = typeof(TEntity).Name;





            objectGraphTypeBuilder.AddFields(this, new AddFieldsSettings());

        }

    }

}

/*
 * Contract for obtaining a queryable source of any class entity type.
 */
using System.Linq;



namespace Sellaro.AspNetCore.GraphQL

{

    public interface IGplQueryProvider

    {

        IQueryable<TEntity> Query<TEntity>() where TEntity : class;

    }

}

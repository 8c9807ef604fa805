/*
 * Produces batch-loading delegates that fetch entities whose key property matches any of a set of
 * ids, through the injected query provider. Each public method resolves List<TKey>.Contains and
 * the key property's name once. It then returns a delegate that, on every call, builds x =>
 * ids.Contains(x.Key) and runs it via Query<TEntity>().Where. The delegate materializes the rows
 * and indexes them by that same key. LoadByIdAsync yields a dictionary with one entity per key,
 * and LoadLookupByIdAsync yields a lookup that allows several.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Sellaro.Linq.Expressions;

#nullable disable

namespace Sellaro.AspNetCore.GraphQL
{
  /// <summary>
  /// 数据装载者的实现类
  /// </summary>
  public class GqlEntityLoaderImpl<TDbContext> : IGqlEntityLoader
    where TDbContext : IGplQueryProvider
  {
    private readonly IGplQueryProvider _dbContext;

    public GqlEntityLoaderImpl(TDbContext dbContext)
    {
      _dbContext = dbContext;
    }

    /// <summary>
    /// 通过id返回object的实体
    /// </summary>
    /// <typeparam name="TKey"></typeparam>
    /// <typeparam name="TEntity"></typeparam>
    /// <param name="property"></param>
    /// <returns></returns>
    public Func<IEnumerable<TKey>, CancellationToken, Task<IDictionary<TKey, TEntity>>>
      LoadByIdAsync<TKey, TEntity>(Expression<Func<TEntity, TKey>> property)
      where TEntity : class
    {
      // Found once per loader, and each batch reuses it.
      var methodInfo = GetListContainsMethod<TKey>();
      var propertyName = property.Body.GetMemberInfo()?.Name;

      return async (ids, _) =>
      {
        // Copied into a List<TKey> because the Contains method found above is an instance method
        // of that exact type.
        var keyValues = ids.ToList();

        var parameter = Expression.Parameter(typeof(TEntity), "x");
        var leftExpr = Expression.Property(parameter, typeof(TEntity).GetProperty(propertyName));
        var rightExpr = Expression.Constant(keyValues);
        var callExpr = Expression.Call(rightExpr, methodInfo, leftExpr);
        var lambda = Expression.Lambda<Func<TEntity, bool>>(callExpr, parameter);

        var entities = _dbContext
          .Query<TEntity>()
          .Where(lambda)
          .ToList();
        // ToDictionary throws when two entities share a key, and ids with no match get no entry.
        // Example: ids [1,2,3] with rows of Id 1 and 3 give a dictionary with keys 1 and 3.
        return entities.ToDictionary(Expression.Lambda<Func<TEntity, TKey>>(leftExpr, parameter).Compile(), e => e);
      };
    }

    /// <summary>
    /// 获取List包含条目的方法
    /// </summary>
    /// <typeparam name="TKey"></typeparam>
    /// <returns></returns>
    private MethodInfo GetListContainsMethod<TKey>()
    {
      var methodInfos = typeof(List<TKey>)
        .GetMethods()
        .Where(x => x.Name == "Contains").ToList();

      // More than one public Contains on List<TKey> throws, so First below never has to choose
      // between overloads.
      if (methodInfos.Count() > 1)
      {
        throw new SellaroValidationException("当前版本 dotnet 中包含多个 contains！");
      }

      return methodInfos.First();
    }

    /// <summary>
    /// 根据ID加载数据库中的实体集合
    /// </summary>
    /// <typeparam name="TKey"></typeparam>
    /// <typeparam name="TEntity"></typeparam>
    /// <param name="property"></param>
    /// <returns></returns>
    public Func<IEnumerable<TKey>, CancellationToken, Task<ILookup<TKey, TEntity>>> LoadLookupByIdAsync<TKey, TEntity>(
      Expression<Func<TEntity, TKey>> property)
      where TEntity : class
    {
      var methodInfo = GetListContainsMethod<TKey>();
      var propertyName = property.Body.GetMemberInfo()?.Name;

      return async (ids, _) =>
      {
        var keyValues = ids.ToList();

        var parameter = Expression.Parameter(typeof(TEntity), "x");
        var leftExpr = Expression.Property(parameter, typeof(TEntity).GetProperty(propertyName));
        var rightExpr = Expression.Constant(keyValues);
        var callExpr = Expression.Call(rightExpr, methodInfo, leftExpr);
        var lambda = Expression.Lambda<Func<TEntity, bool>>(callExpr, parameter);

        var entities = _dbContext
          .Query<TEntity>()
          .Where(lambda)
          .ToList();
        // Unlike the dictionary version, several rows per key are kept: three orders with
        // CustomerId 7 all appear under lookup[7].
        return entities.ToLookup(Expression.Lambda<Func<TEntity, TKey>>(leftExpr, parameter).Compile(), e => e);
      };
    }
  }
}

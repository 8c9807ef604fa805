/*
 * Resolves a GraphQL field by calling a public method through reflection on a service taken from
 * the current request's DI scope. Each method parameter is filled by name from the field's
 * arguments. When the field has no value for a parameter, it falls back to the parent's
 * GraphQLMethodCallContextWarpper. Failures are logged with the declaring type and method name and
 * then rethrown.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using GraphQL;
using GraphQL.Resolvers;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Sellaro.AspNetCore.GraphQL.Query;

namespace Sellaro.AspNetCore.GraphQL
{
  public class MethodCallFieldResolver : IFieldResolver
  {
    private readonly IHttpContextAccessor _httpContextAccessor;
    private readonly MethodInfo _methodInfo;
    private readonly ILogger _logger;

    public MethodCallFieldResolver(IHttpContextAccessor httpContextAccessor, MethodInfo methodInfo,
      ILoggerFactory loggerFactory)
    {
      _httpContextAccessor = httpContextAccessor;
      _methodInfo = methodInfo;
      _logger = loggerFactory.CreateLogger<MethodCallFieldResolver>();
    }

    public virtual object Resolve(IResolveFieldContext context)
    {
      try
      {
        // Needs an active HTTP request, and the service is looked up by the type the method was
        // reflected from.
        var instance = _httpContextAccessor.HttpContext!.RequestServices.GetRequiredService(_methodInfo.ReflectedType!);
        var args = new List<object>();
        foreach (var parameter in _methodInfo.GetParameters())
        {
          args.Add(GetArgument(context, parameter));
        }

        return _methodInfo.Invoke(instance, args.ToArray());
      }
      catch (Exception e)
      {
        _logger.LogError(e, "fail to execute method " + _methodInfo.DeclaringType!.Name + "::" + _methodInfo.Name);
        throw;
      }
    }

    public ValueTask<object?> ResolveAsync(IResolveFieldContext context)
    {
      // Resolve runs synchronously, and a Task returned by the method is wrapped as the result,
      // not awaited.
      return new ValueTask<object?>(Resolve(context));
    }

    private static object GetArgument(IResolveFieldContext context, ParameterInfo parameter)
    {
      var v = context.GetArgument(parameter.ParameterType, parameter.Name);
      if (v != null)
      {
        return v;
      }

      // Used when the argument on the field itself is null; throws InvalidCastException if the
      // parent's value is not the wrapper.
      return ((GraphQLMethodCallContextWarpper) context.Source).GetArgument(parameter.ParameterType, parameter.Name);
    }
  }
}

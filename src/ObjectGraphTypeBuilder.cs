/*
 * Builds GraphQL schema fields by reflection over CLR types and methods. AddFields turns each
 * readable public property of T into a raw-value field and, on output types, a string field whose
 * name ends in "_fmt"; excluded properties and ones already present are skipped.
 * AddAnnotationMethods turns each public instance method declared on a type into a field whose
 * arguments come from its parameters. Methods returning IQueryable are routed to
 * QueryableGraphObjectType, and all others to MethodCallFieldResolver. The _fmt fields resolve
 * through static dictionaries per T, keyed by property name and filled while fields are built, so
 * a type's fields must be built before they are resolved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Sellaro.AspNetCore.GraphQL.Utility;
using GraphQL;
using GraphQL.Resolvers;
using GraphQL.Types;
using GraphQL.Utilities;
using Sellaro.AspNetCore.GraphQL.Query;
using Sellaro.DependencyInjection;
using Sellaro.Formatting;
using Sellaro.GraphQL;

#pragma warning disable 612, 618

namespace Sellaro.AspNetCore.GraphQL
{
  public class ObjectGraphTypeBuilder : ISingletonDependency, IDisposable
  {
    private readonly IHttpContextAccessor _httpContextAccessor;
    private readonly IValueFormatterFactory _valueFormatterFactory;
    private readonly ILoggerFactory _loggerFactory;

    public IHttpContextAccessor HttpContextAccessor
    {
      get
      {
        return _httpContextAccessor;
      }
    }

    public ILoggerFactory LoggerFactory
    {
      get
      {
        return _loggerFactory;
      }
    }

    public ObjectGraphTypeBuilder(IHttpContextAccessor httpContextAccessor,
      IValueFormatterFactory valueFormatterFactory, ILoggerFactory loggerFactory)
    {
      _httpContextAccessor = httpContextAccessor;
      _valueFormatterFactory = valueFormatterFactory;
      _loggerFactory = loggerFactory;
    }

    public void AddFields<T>(ComplexGraphType<T> target)
    {
      AddFields(target, new AddFieldsSettings());
    }

    public void AddFields<T>(ComplexGraphType<T> target, AddFieldsSettings settings)
    {
      // A null settings object behaves as the defaults: readable properties only, with write
      // access not required.
      settings ??= new AddFieldsSettings();

      var propInfos = typeof(T)
        .GetProperties()
        .Where(x => !settings.PropertyMustCanRead || x.CanRead)
        .Where(x => !settings.PropertyMustCanWrite || x.CanWrite)
        .ToList();

      var excludedProperties = settings.ExcludedProperties ?? new string[0];
      // Adds every property that FilterProperty rejects, so these are dropped even when the
      // settings exclude nothing.
      excludedProperties = excludedProperties.Concat(GetExcludeProperties(typeof(T))).ToArray();

      foreach (var propInfo in propInfos)
      {
        // A field already defined on the target wins, and its property is not rebuilt.
        if (target.HasField(propInfo.Name))
        {
          continue;
        }

        if (excludedProperties.Any(x => x == propInfo.Name))
        {
          continue;
        }

        // Each property yields the raw value and, on output types, a string "<name>_fmt" variant.
        var buildingFieldInfos = CreateFieldInfos<T>(propInfo, target is IInputObjectGraphType)
          .Where(x => x != null);

        foreach (var buildingFieldInfo in buildingFieldInfos)
        {
          if (buildingFieldInfo == null)
          {
            continue;
          }

          AddProperty(target, buildingFieldInfo, target is IInputObjectGraphType);
        }
      }

      // Only fills in a missing name, so a name set beforehand is kept.
      if (string.IsNullOrEmpty(target.Name))
      {
        target.Name = typeof(T).Name;
      }
    }

    /// <summary>
    /// Pairs the field's name and CLR type with the accessor expression that GraphQL uses to read
    /// it from a T.
    /// </summary>
    class BuildingFieldInfo<T>
    {
      public BuildingFieldInfo(Type fieldType, string fieldName, bool isRequired,
        Expression<Func<T, object>> lambdaExpression, PropertyInfo propertyInfo)
      {
        FieldType = fieldType;
        FieldName = fieldName;
        IsRequired = isRequired;
        LambdaExpression = lambdaExpression;
        PropertyInfo = propertyInfo;
      }

      public Type FieldType { get; set; }
      public string FieldName { get; set; }
      public bool IsRequired { get; set; }
      public Expression<Func<T, object>> LambdaExpression { get; set; }
      public PropertyInfo PropertyInfo { get; }
    }

    /// <summary>
    /// Lazily yields the raw accessor first, then the _fmt one; both go through the same
    /// AddProperty path.
    /// </summary>
    private IEnumerable<BuildingFieldInfo<T>> CreateFieldInfos<T>(PropertyInfo propInfo, bool isInput)
    {
      yield return CreatePropertyAccessor<T>(propInfo);

      // Input fields are mapped to writable members of T, which has no _fmt members.
      if (!isInput)
      {
        yield return CreatePropertyFmtAccessor<T>(propInfo);
      }
    }

    private BuildingFieldInfo<T> CreatePropertyAccessor<T>(PropertyInfo propInfo)
    {
      var parameter = Expression.Parameter(typeof(T), "x");
      var lambda = Expression.Lambda<Func<T, object>>(
        Expression.Convert(Expression.Property(parameter, propInfo), typeof(object)),
        parameter);

      // Boxing to object lets every field share the Func<T, object> shape that AddProperty passes
      // to Field.
      return new BuildingFieldInfo<T>(propInfo.PropertyType, propInfo.Name, propInfo.IsRequired(), lambda, propInfo);
    }

    /// <summary>
    /// Holds a compiled getter per property. InstanceHolders is static, so it is shared by every
    /// builder for the same T, and a later registration of a property name replaces the earlier
    /// one.
    /// </summary>
    public class StringValueGetter<T>
    {
      public static Dictionary<string, StringValueGetter<T>> InstanceHolders { get; set; } =
        new Dictionary<string, StringValueGetter<T>>();

      public static string GetStringValueByProperty(string propertyName, T obj)
      {
        // Throws KeyNotFoundException when no getter was registered for the name.
        return InstanceHolders[propertyName].GetStringValue(obj);
      }

      private readonly string _propertyName;
      private readonly Func<T, object> _getValue;

      public StringValueGetter(PropertyInfo propertyInfo)
      {
        _propertyName = propertyInfo.Name;

        var parameter = Expression.Parameter(typeof(T), "x");
        var lambda = Expression.Lambda<Func<T, object>>(
          Expression.Convert(Expression.Property(parameter, propertyInfo), typeof(object)),
          parameter);

        _getValue = lambda.Compile();
      }

      public string GetStringValue(T obj)
      {
        // A null property value gives a null string rather than throwing.
        return _getValue(obj)?.ToString();
      }
    }

    /// <summary>
    /// Returns the names of public properties that FilterProperty rejects. For example, a property
    /// of class type Address without GraphQLPropertyAttribute is returned, and so is a
    /// List&lt;Address&gt;, while an int[] or a DateTime? property is not.
    /// </summary>
    public static string[] GetExcludeProperties(Type type)
    {
      var properties = type.GetProperties();
      return properties
        .Where(x => !FilterProperty(x))
        .Select(x => x.Name)
        .ToArray();
    }

    /// <summary>
    /// The order of checks sets precedence: GraphQLExcludeAttribute drops even primitive
    /// properties, and GraphQLPropertyAttribute keeps non-primitive ones. Anything left unmatched
    /// is dropped.
    /// </summary>
    private static bool FilterProperty(PropertyInfo x)
    {
      // 如果定义 GraphQL Exclude 属性，则不导出
      if (x.GetCustomAttribute<GraphQLExcludeAttribute>() != null)
      {
        return false;
      }

      // 如果是 基本类型，则导出
      if (IsGqlPrimitiveType(x.PropertyType))
      {
        return true;
      }

      if (x.GetCustomAttribute<GraphQLPropertyAttribute>() != null)
      {
        return true;
      }

      // 如果是 基本类型数组，则导出
      var v = IsGqlArray(x);
      if (v != null)
      {
        return v.Value;
      }

      // 如果是 基本类型列表，则导出
      v = IsGraphQLList(x);
      if (v != null)
      {
        return v.Value;
      }

      return false;
    }

    private static bool IsGqlPrimitiveType(Type type)
    {
      // Nullable types are judged by their underlying type, so int? counts as int.
      type = Nullable.GetUnderlyingType(type) ?? type;
      return type.IsPrimitive
             || type == typeof(DateTime)
             || type == typeof(string)
             || type == typeof(TimeSpan)
             || type == typeof(decimal)
             || type == typeof(Guid)
             || type.IsEnum;
    }

    private static bool? IsClass(PropertyInfo propertyInfo)
    {
      if (!propertyInfo.PropertyType.IsClass)
      {
        return null;
      }

      return IsGqlPrimitiveType(propertyInfo.PropertyType);
    }

    private static bool? IsGqlArray(PropertyInfo x)
    {
      if (!x.PropertyType.IsArray)
      {
        return null;
      }
      // The element type decides, so string[] is kept and Address[] is dropped.
      var propType = x.PropertyType.GetElementType();
      return IsGqlPrimitiveType(propType);
    }

    /// <summary>
    /// Null means the property is not a list and lets FilterProperty fall through. Exact
    /// IList&lt;X&gt; is checked first, then any generic type assignable to IList of its first type
    /// argument. So List&lt;int&gt; gives true, List&lt;Address&gt; gives false, and
    /// Dictionary&lt;string, int&gt; gives null since it is not an IList&lt;string&gt;.
    /// </summary>
    private static bool? IsGraphQLList(PropertyInfo x)
    {
      if (!x.PropertyType.IsGenericType)
      {
        return null;
      }
      if (typeof(IList<>) == x.PropertyType.GetGenericTypeDefinition())
      {
        var propType = x.PropertyType.GetGenericArguments()[0];
        return IsGqlPrimitiveType(propType);
      }

      if (typeof(IList<>)
        .MakeGenericType(x.PropertyType.GetGenericArguments()[0])
        .IsAssignableFrom(x.PropertyType))
      {
        var propType = x.PropertyType.GetGenericArguments()[0];
        return IsGqlPrimitiveType(propType);
      }

      return null;
    }

    /// <summary>
    /// Works like StringValueGetter, but hands the value, property name and owning object to an
    /// IValueFormatter instead of calling ToString.
    /// </summary>
    public class FormattedValueGetter<T>
    {
      public static Dictionary<string, FormattedValueGetter<T>> InstanceHolders { get; set; } =
        new Dictionary<string, FormattedValueGetter<T>>();

      public static string GetFormattedValueByProperty(string propertyName, T obj)
      {
        return InstanceHolders[propertyName].GetFormattedValue(obj);
      }

      private readonly IValueFormatter _valueFormatter;
      private readonly string _propertyName;
      private Func<T, object> _getValue;

      public FormattedValueGetter(IValueFormatter valueFormatter, PropertyInfo propertyInfo)
      {
        _valueFormatter = valueFormatter;
        _propertyName = propertyInfo.Name;

        var parameter = Expression.Parameter(typeof(T), "x");
        var lambda = Expression.Lambda<Func<T, object>>(
          Expression.Convert(Expression.Property(parameter, propertyInfo), typeof(object)),
          parameter);

        _getValue = lambda.Compile();
      }

      public string GetFormattedValue(T obj)
      {
        var value = _getValue(obj);
        return _valueFormatter.Format(new FormattingContext
        {
          Value = value,
          PropertyName = _propertyName,
          Target = obj,
        });
      }
    }

    private BuildingFieldInfo<T> CreatePropertyFmtAccessor<T>(PropertyInfo propInfo)
    {
      // With no formatter for the property, the _fmt field falls back to the value's ToString.
      var valueFormatter = _valueFormatterFactory.CreateValueFormatter(propInfo);

      if (valueFormatter == null)
      {
        var parameter = Expression.Parameter(typeof(T), "x");
        // The expression calls the static lookup by property name rather than capturing the
        // getter, so the entry stored below is what runs at resolve time.
        var callExpression = Expression.Call(
          typeof(StringValueGetter<T>).GetMethod("GetStringValueByProperty") 
            ?? throw new SellaroFaultException("无法获取方法 GetStringValueByProperty"),
          Expression.Constant(propInfo.Name), parameter);
        StringValueGetter<T>.InstanceHolders[propInfo.Name] = new StringValueGetter<T>(propInfo);
        var lambda = Expression.Lambda<Func<T, object>>(
          Expression.Convert(callExpression, typeof(object)),
          parameter);
        // _fmt fields are always string-typed and never required, whatever the source property.
        return new BuildingFieldInfo<T>(typeof(string), propInfo.Name + "_fmt", false, lambda, propInfo);
      }

      try
      {
        var parameter = Expression.Parameter(typeof(T), "x");
        var callExpression = Expression.Call(
          typeof(FormattedValueGetter<T>).GetMethod("GetFormattedValueByProperty")
            ?? throw new SellaroFaultException("无法获取方法 GetFormattedValueByProperty"),
          Expression.Constant(propInfo.Name), parameter);
        FormattedValueGetter<T>.InstanceHolders[propInfo.Name] = new FormattedValueGetter<T>(valueFormatter, propInfo);
        var lambda = Expression.Lambda<Func<T, object>>(
          Expression.Convert(callExpression, typeof(object)),
          parameter);
        return new BuildingFieldInfo<T>(typeof(string), propInfo.Name + "_fmt", false, lambda, propInfo);
      }
      catch (Exception e)
      {
        // Wraps any failure in the formatter branch with the declaring type and field name.
        throw new SellaroFaultException(
          $"无法创建创建 {propInfo.DeclaringType!.Name}::{propInfo.Name}_fmt", e);
      }
    }

    private void AddProperty<T>(ComplexGraphType<T> target, BuildingFieldInfo<T> buildingFieldInfo, bool isInput)
    {
      var fieldType = buildingFieldInfo.FieldType;

      Type graphType;
      if (isInput)
      {
        graphType = fieldType.GetInputGraphObjectType(buildingFieldInfo.IsRequired);
      }
      else
      {
        graphType = buildingFieldInfo.PropertyInfo.GetOutputGraphObjectType(fieldType,
          buildingFieldInfo.IsRequired);
      }

      // A property whose type maps to no graph type is left out without error.
      if (graphType != null)
      {
        // The nullable flag passed is the inverse of IsRequired.
        target.Field<object>(buildingFieldInfo.FieldName, buildingFieldInfo.LambdaExpression,
          !buildingFieldInfo.IsRequired,
          graphType);
      }
    }

    public void AddAnnotationMethods<TGraphType>(TGraphType target, Type targetType,
      IHttpContextAccessor httpContextAccessor)
      where TGraphType : GraphType, IComplexGraphType
    {
      // Overwrites any name already on the target with the graph type class's name.
      target.Name = typeof(TGraphType).Name;

      // DeclaredOnly leaves out inherited methods, including those of object.
      var methods = targetType.GetMethods(
        BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);

      foreach (var methodInfo in methods)
      {
        this.AddAnnotationMethod(target, methodInfo, httpContextAccessor);
      }
    }

    public void AddAnnotationMethod<TGraphType>(TGraphType target,
      MethodInfo methodInfo, IHttpContextAccessor httpContextAccessor)
      where TGraphType : GraphType, IComplexGraphType
    {
      if (target == null)
      {
        throw new ArgumentNullException(nameof(target));
      }

      if (methodInfo == null)
      {
        throw new ArgumentNullException(nameof(methodInfo));
      }

      var arguments = new QueryArguments();
      foreach (var parameterInfo in methodInfo.GetParameters())
      {
        var graphType = parameterInfo.ParameterType.GetInputGraphObjectType(parameterInfo.IsRequired());
        if (graphType == null)
        {
          // A single parameter with no input graph type makes the whole method produce no field.
          return;
        }

        arguments.Add(new QueryArgument(graphType)
        {
          Name = parameterInfo.Name
        });
      }

      // 如果是返回IQueryable<T>，则导出为Queryable<T>
      if (typeof(IQueryable).IsAssignableFrom(methodInfo.ReturnType))
      {
        var graphQLQueryAttribute = methodInfo.GetCustomAttribute<GraphQLQueryAttribute>()
                                    ?? throw new SellaroValidationException(
                                      $"方法 {methodInfo.Name} 未定义 GraphQLQueryAttribute");

        // The return type must be generic, and its first argument becomes the entity type. For
        // example, IQueryable<Order> with ItemType OrderGraphType gives
        // QueryableGraphObjectType<Order, OrderGraphType>.
        var graphTypeType = typeof(QueryableGraphObjectType<,>).MakeGenericType(
          methodInfo.ReturnType.GetGenericArguments()[0], graphQLQueryAttribute.ItemType);

        // Created once here through the constructor that takes the accessor, method and logger
        // factory; this single instance is set as the field's resolved type.
        var resolvedType = (IGraphType)Activator.CreateInstance(
          graphTypeType, httpContextAccessor, methodInfo, this._loggerFactory)!;

        target.AddField(new FieldType
        {
          Name = graphQLQueryAttribute.Name ?? methodInfo.Name.ToCamelCase(),
          Type = graphTypeType,
          Arguments = arguments,
          ResolvedType = resolvedType,
          // GraphQL reuses ctx once the resolver returns, so the wrapper reads a copy taken now.
          Resolver = new FuncFieldResolver<Object>(ctx =>
          {
            var copy = ctx.Copy();
            // This wrapper becomes the Source seen by child fields, which MethodCallFieldResolver
            // falls back to for arguments absent on the child field.
            return new GraphQLMethodCallContextWarpper(
              (t, s) => copy.GetArgument(t, s));
          }),
        });

        return;
      }

      // Methods not returning IQueryable need GraphQLAttribute. Its Type, when set, replaces the
      // default ResultGraphObjectType over the return type.
      var graphQLAttribute = methodInfo.GetCustomAttribute<Query.GraphQLAttribute>()
                             ?? throw new SellaroValidationException($"方法 {methodInfo.Name} 未定义 GraphQLAttribute");

      var type = graphQLAttribute.Type;
      if (type == null)
      {
        type = typeof(ResultGraphObjectType<>).MakeGenericType(methodInfo.ReturnType);
      }

      target.AddField(new FieldType
      {
        Name = graphQLAttribute.Name ?? methodInfo.Name.ToCamelCase(),
        Type = type,
        Arguments = arguments,
        Resolver = new MethodCallFieldResolver(httpContextAccessor, methodInfo, this._loggerFactory)
      });
    }

    public void Dispose()
    {
    }

    /// <summary>
    /// Resolves from the current request's scope, so it only works while an HTTP request is active.
    /// </summary>
    public T GetRequiredService<T>()
    {
      return _httpContextAccessor.HttpContext!.RequestServices.GetRequiredService<T>();
    }
  }
}

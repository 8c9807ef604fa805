/*
 * Builds and runs the example host: it registers the value formatter, the graph type builder and
 * the open generic graph types the builder closes on demand, the shared in-memory data with a
 * request-scoped loader, filter and service, then adds GraphQL with the schema and data loader and
 * serves it at /graphql.
 */
using Example;
using GraphQL;
using Sellaro.AspNetCore.GraphQL;
using Sellaro.AspNetCore.GraphQL.GqlDynamicFetch;
using Sellaro.AspNetCore.GraphQL.Utility;
using Sellaro.Formatting;

var builder = WebApplication.CreateBuilder(args);

builder.Services.AddHttpContextAccessor();
builder.Services.AddSingleton<IValueFormatterFactory, DisplayFormatValueFormatterFactory>();
builder.Services.AddSingleton<ObjectGraphTypeBuilder>();
builder.Services.AddTransient(typeof(AutoObjectGraphType<>));
builder.Services.AddTransient(typeof(AutoInputObjectGraphType<>));
builder.Services.AddTransient(typeof(SellaroEnumerationGraphType<>));
builder.Services.AddTransient(typeof(GqlDynamicFetchOutputGraphType<,>));

builder.Services.AddSingleton<ExampleData>();
builder.Services.AddScoped<IGqlEntityLoader, GqlEntityLoaderImpl<ExampleData>>();
builder.Services.AddScoped(typeof(GqlDynamicFetchFilter<>));
builder.Services.AddScoped<IGqlDynamicFetchFilter<Product>, CategoryTitleFilter>();
builder.Services.AddScoped<ProductService>();

builder.Services.AddGraphQL(b => b
  .AddSchema<ExampleSchema>()
  .AddGraphTypes()
  .AddSystemTextJson()
  .AddDataLoader());

var app = builder.Build();
app.UseGraphQL("/graphql");
app.Run();

public partial class Program
{
}

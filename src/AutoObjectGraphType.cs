using GraphQL.Types;

namespace Sellaro.AspNetCore.GraphQL {
    /// <summary>
    /// Output type for T whose fields are filled in by the builder at construction.
    /// </summary>
    public class AutoObjectGraphType<T> : ObjectGraphType<T> {

        public AutoObjectGraphType(ObjectGraphTypeBuilder objectGraphTypeBuilder, string name = null) {
            // Without a name the CLR name of T becomes the type name.
            Name = name ?? typeof(T).Name;
            objectGraphTypeBuilder.AddFields(this);
        }
    }
}

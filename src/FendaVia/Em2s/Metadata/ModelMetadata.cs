/*
 * Discovers the entity types by reflection and caches one description per CLR type. Types scans
 * the non-dynamic assemblies that are the model assembly or reference it by name, keeps EntityBase
 * and its subclasses without open generic parameters, and maps each through GetTypeMetadata. As a
 * result, the list and later lookups share the same TypeMetadata objects. GetTypesAndTheirChildren
 * widens a set of types with the discovered subclasses.
 */
using System.Collections.Concurrent;
using System.Reflection;

namespace FendaVia.Em2s.Metadata;

/// <summary>
/// The model types are read from the assemblies loaded when they are first asked for: this
/// assembly and those referencing it.
/// </summary>
internal sealed class ModelMetadata : IModelMetadata
{
    private readonly ConcurrentDictionary<Type, TypeMetadataBase> typeMetadata = new();
    /// <summary>
    /// Computed once on first access, so assemblies loaded after that are not scanned.
    /// </summary>
    private readonly Lazy<TypeMetadataBase[]> types;

    public ModelMetadata()
    {
        this.types = new Lazy<TypeMetadataBase[]>(() => AppDomain.CurrentDomain.GetAssemblies()
                                                                 .Where(IsModelAssembly)
                                                                 .SelectMany(GetLoadableTypes)
                                                                 .Where(type => typeof(EntityBase).IsAssignableFrom(type) && !type.ContainsGenericParameters)
                                                                 .Select(this.GetTypeMetadata)
                                                                 .ToArray());
    }

    public IReadOnlyCollection<TypeMetadataBase> Types => this.types.Value;

    public TypeMetadataBase GetTypeMetadata(Type type)
    {
        // Under contention the factory may run more than once, but only one instance is stored and
        // handed to every caller.
        return this.typeMetadata.GetOrAdd(type, clrType => new TypeMetadata(this, clrType));
    }

    public IReadOnlyCollection<Type> GetTypesAndTheirChildren(IEnumerable<Type> types)
    {
        var parents = types.ToArray();

        // Example: for [EntityBase] the result is EntityBase plus every discovered subclass, and
        // Distinct drops the repeated EntityBase.
        return parents.Concat(this.Types.Select(type => type.ClrType).Where(type => parents.Any(parent => parent.IsAssignableFrom(type))))
                      .Distinct()
                      .ToArray();
    }

    private static bool IsModelAssembly(Assembly assembly)
    {
        var modelAssembly = typeof(EntityBase).Assembly;

        return !assembly.IsDynamic
               && (assembly == modelAssembly || assembly.GetReferencedAssemblies().Any(name => name.Name == modelAssembly.GetName().Name));
    }

    private static IEnumerable<Type> GetLoadableTypes(Assembly assembly)
    {
        try
        {
            return assembly.GetTypes();
        }
        catch (ReflectionTypeLoadException exception)
        {
            // On a partial load failure the types that did load are kept, and the null entries are
            // dropped by OfType.
            return exception.Types.OfType<Type>();
        }
    }
}

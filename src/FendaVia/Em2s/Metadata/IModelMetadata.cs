namespace FendaVia.Em2s.Metadata;

/// <summary>
/// Describes the entity types of the model.
/// </summary>
public interface IModelMetadata
{
    /// <summary>
    /// The <see cref="EntityBase"/> types of the loaded assemblies, EntityBase included, open
    /// generic types left out.
    /// </summary>
    IReadOnlyCollection<TypeMetadataBase> Types { get; }

    TypeMetadataBase GetTypeMetadata(Type type);

    /// <summary>
    /// The given types and every model type derived from one of them.
    /// </summary>
    IReadOnlyCollection<Type> GetTypesAndTheirChildren(IEnumerable<Type> types);
}

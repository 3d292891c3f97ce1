/*
 * Describes the public instance properties of a type, inherited ones included. The list is built
 * once on first access, and each property is paired with the shared model metadata.
 */
using System.Reflection;

namespace FendaVia.Em2s.Metadata;

/// <summary>
/// Describes the public instance properties of a type, read the first time they are asked for.
/// </summary>
internal sealed class TypeMetadata : TypeMetadataBase
{
    private readonly Lazy<IReadOnlyList<PropertyMetadata>> properties;

    public TypeMetadata(IModelMetadata modelMetadata, Type clrType)
        : base(clrType)
    {
        // Indexers are skipped because PropertyMetadata reads and writes values without index
        // arguments.
        this.properties = new Lazy<IReadOnlyList<PropertyMetadata>>(() => clrType.GetProperties(BindingFlags.Instance | BindingFlags.Public)
                                                                                 .Where(property => property.GetIndexParameters().Length == 0)
                                                                                 .Select(property => new PropertyMetadata(modelMetadata, property))
                                                                                 .ToArray());
    }

    public override IReadOnlyList<PropertyMetadata> Properties => this.properties.Value;
}

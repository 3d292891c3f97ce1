namespace FendaVia.Em2s.Metadata;

/// <summary>
/// Describes a CLR type and its properties.
/// </summary>
public abstract class TypeMetadataBase
{
    protected TypeMetadataBase(Type clrType)
    {
        this.ClrType = clrType;
    }

    public Type ClrType { get; }

    public abstract IReadOnlyList<PropertyMetadata> Properties { get; }
}

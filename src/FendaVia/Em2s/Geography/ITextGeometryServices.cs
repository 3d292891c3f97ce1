namespace FendaVia.Em2s.Geography;

/// <summary>
/// The geometry services the entity serializers are built with.
/// </summary>
public interface ITextGeometryServices
{
}

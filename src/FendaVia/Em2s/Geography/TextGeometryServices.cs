/*
 * Empty implementation of the geometry services interface, which declares no members.
 */
namespace FendaVia.Em2s.Geography;

internal sealed class TextGeometryServices : ITextGeometryServices
{
}

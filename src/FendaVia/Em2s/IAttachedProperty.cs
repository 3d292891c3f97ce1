namespace FendaVia.Em2s;

/// <summary>
/// A property attached to an entity by an extension.
/// </summary>
public interface IAttachedProperty
{
    void Save(EntitySavingContext context);
}

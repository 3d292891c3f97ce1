namespace FendaVia.Em2s;

public static class EntityReferenceExtensions
{
    /// <summary>
    /// The single references and the entries of the reference collections of the entity, as the
    /// context visits its properties; empty references and collections are skipped.
    /// </summary>
    public static IEnumerable<EntityReferenceProperty> GetEntityReferences(this IObjectBase entity, ConfigurationPersistableObjectVisitorContext context)
    {
        foreach (var property in entity.GetType().GetProperties().Where(context.Visits))
        {
            switch (property.GetValue(entity))
            {
                case IEntityReference reference:
                    yield return new EntityReferenceProperty(property, reference);
                    break;
                case IEntityCollection collection:
                    foreach (var reference in collection.EntityReferenceCollection.ToArray())
                    {
                        yield return new EntityReferenceProperty(property, reference);
                    }

                    break;
            }
        }
    }

    /// <summary>
    /// The distinct ids the entity's references point at.
    /// </summary>
    public static IEnumerable<Guid> GetObjectDependencyIds(this IObjectBase entity)
    {
        return entity.GetEntityReferences(ConfigurationPersistableObjectVisitorContext.Instance)
                     .Select(reference => reference.Reference.Id)
                     .OfType<Guid>()
                     .Distinct();
    }
}

using System.Reflection;
using FendaVia.Em2s.Execution;

namespace FendaVia.Em2s;

/// <summary>
/// Visits the properties an entity keeps in the configuration store: public readable properties
/// that are set publicly or hold references, leaving out navigations to other entities and the
/// execution-persistable properties, which are kept as execution state.
/// </summary>
public sealed class ConfigurationPersistableObjectVisitorContext
{
    public static ConfigurationPersistableObjectVisitorContext Instance { get; } = new();

    private ConfigurationPersistableObjectVisitorContext()
    {
    }

    public bool Visits(PropertyInfo property)
    {
        return property.GetMethod is { IsPublic: true, IsStatic: false }
               && property.GetIndexParameters().Length == 0
               && (property.SetMethod?.IsPublic == true || IsReference(property.PropertyType) || TypeHelper.IsEntityCollection(property.PropertyType))
               && !typeof(IEntityBase).IsAssignableFrom(property.PropertyType)
               && !property.IsDefined(typeof(ExecutionPersistableAttribute), true);
    }

    public static bool IsReference(Type type)
    {
        return typeof(IEntityReference).IsAssignableFrom(type);
    }
}

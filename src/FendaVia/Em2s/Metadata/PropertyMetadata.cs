/*
 * Wraps one reflected property for the metadata model. It reads and writes values through
 * reflection and resolves the description of the property type through the shared model metadata.
 */
using System.Reflection;
using FendaVia.Em2s.Execution;

namespace FendaVia.Em2s.Metadata;

/// <summary>
/// Describes a property: its name, type, accessors and whether it is execution state.
/// </summary>
public sealed class PropertyMetadata
{
    private readonly IModelMetadata modelMetadata;
    private readonly PropertyInfo propertyInfo;

    internal PropertyMetadata(IModelMetadata modelMetadata, PropertyInfo propertyInfo)
    {
        this.modelMetadata = modelMetadata;
        this.propertyInfo = propertyInfo;
        this.IsExecutionPersistable = propertyInfo.IsDefined(typeof(ExecutionPersistableAttribute), true);
    }

    public string Name => this.propertyInfo.Name;

    /// <summary>
    /// Resolved on each access rather than at construction, so building a type's property list
    /// never walks recursive type graphs; GetTypeMetadata returns the cached description.
    /// </summary>
    public TypeMetadataBase Type => this.modelMetadata.GetTypeMetadata(this.propertyInfo.PropertyType);

    /// <summary>
    /// Marked with <see cref="ExecutionPersistableAttribute"/>.
    /// </summary>
    public bool IsExecutionPersistable { get; }

    public object? GetValue(object instance)
    {
        return this.propertyInfo.GetValue(instance);
    }

    public void SetValue(object instance, object? value)
    {
        this.propertyInfo.SetValue(instance, value);
    }
}

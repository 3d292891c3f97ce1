namespace FendaVia.Em2s;

public static class ObjectHelper
{
    /// <summary>
    /// Reads the value of the reference's property on the instance; with createIfNull a missing
    /// value is created and set first.
    /// </summary>
    public static object? GetPropertyValue(EntityReferenceProperty reference, object instance, bool createIfNull)
    {
        var value = reference.Property.GetValue(instance);

        if (value is null && createIfNull)
        {
            value = Activator.CreateInstance(reference.Property.PropertyType);
            reference.Property.SetValue(instance, value);
        }

        return value;
    }
}

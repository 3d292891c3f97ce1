using System.Reflection;
using System.Runtime.CompilerServices;

namespace FendaVia.Em2s;

public static class ReflectionHelper
{
    /// <summary>
    /// Calls the parameterless constructor when the type has one (public or not); otherwise returns
    /// an instance whose constructor has not run.
    /// </summary>
    public static object InstantiateOrGetUninitialized(Type type)
    {
        return type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) is { } constructor
            ? constructor.Invoke(null)
            : RuntimeHelpers.GetUninitializedObject(type);
    }
}

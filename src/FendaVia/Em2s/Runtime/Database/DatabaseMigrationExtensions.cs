/*
 * Reads the text of a SQL migration script embedded as a manifest resource in an assembly.
 */
namespace FendaVia.Em2s.Runtime.Database;

using System.Linq;
using System.Reflection;


internal static class DatabaseMigrationExtensions
{
    internal static string GetDatabaseScriptContent(this Assembly assembly, string scriptName)
    {
        // Matching is by name suffix; SingleOrDefault throws if two resources end with scriptName,
        // and no match leads to the ArgumentException below.
        var resourceName = assembly.GetManifestResourceNames().SingleOrDefault(res => res.EndsWith(scriptName));
        if (!string.IsNullOrEmpty(resourceName))
        {
            using var stream = new System.IO.StreamReader(assembly.GetManifestResourceStream(resourceName)!);
            return stream.ReadToEnd();
        }

        throw new ArgumentException($"The script file '{scriptName}' was not found in the manifest resources of the assembly {assembly.FullName}.");
    }
}

namespace FendaVia.Em2s.Execution;

/// <summary>
/// Marks a property whose value is execution state, kept by <see cref="IExecutionRepository"/>
/// rather than in the configuration.
/// </summary>
[AttributeUsage(AttributeTargets.Property)]
public sealed class ExecutionPersistableAttribute : Attribute
{
}

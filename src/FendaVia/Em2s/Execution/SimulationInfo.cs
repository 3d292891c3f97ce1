namespace FendaVia.Em2s.Execution;

/// <summary>
/// A simulation of a configuration version; a null Id is one not saved yet.
/// </summary>
public record SimulationInfo(int? Id, int ConfigurationVersionId, string Name);

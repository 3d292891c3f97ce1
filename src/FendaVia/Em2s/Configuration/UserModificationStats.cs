namespace FendaVia.Em2s.Configuration;

/// <summary>
/// A user's pending modifications.
/// </summary>
/// <param name="NbOfModifiedEntities">Number of distinct modified entities.</param>
/// <param name="NbOfModifications">Number of edits across all entities.</param>
public record UserModificationStats(int NbOfModifiedEntities, int NbOfModifications);

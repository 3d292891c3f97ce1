namespace Lordetro.Em2s.Application.Configuration
{
    /// <summary>
    /// User modification statistics.
    /// </summary>
    /// <param name="NbOfModifiedEntities">Number of unique modified entities.</param>
    /// <param name="NbOfModifications">Number of edits across all entities.</param>
    internal record UserModificationStatsDatabase(int NbOfModifiedEntities, int NbOfModifications);
}

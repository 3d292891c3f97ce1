namespace FendaVia.Em2s.Execution;

/// <summary>
/// Keeps the execution-persistable properties of objects apart from their configuration.
/// </summary>
public interface IExecutionRepository
{
    /// <summary>
    /// Sets the stored execution state on each object.
    /// </summary>
    void Fill(IEnumerable<IObjectBase> objects);

    /// <summary>
    /// Stores the execution state of each object.
    /// </summary>
    void Save(IEnumerable<IObjectBase> objects);
}

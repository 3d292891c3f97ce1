namespace FendaVia.Em2s.Runtime;

/// <summary>
/// Work run once when the back end starts, in registration order.
/// </summary>
public interface IStartupTask
{
    string Name { get; }

    /// <summary>
    /// Whether a failure of this task stops the start.
    /// </summary>
    bool RethrowException { get; }

    Task ExecuteAsync(CancellationToken cancellationToken = default);
}

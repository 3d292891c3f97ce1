namespace FendaVia.Em2s;

/// <summary>
/// Reports progress as a value from 0 to 1 with an optional message to the given callback.
/// </summary>
public class ProgressReporter(Action<decimal, string?>? onReport = null)
{
    public void Report(decimal value, string? message = null)
    {
        onReport?.Invoke(value, message);
    }

    /// <summary>
    /// Reports the share of the items done.
    /// </summary>
    public void Report(int done, int count)
    {
        this.Report(count == 0 ? decimal.One : (decimal)done / count);
    }
}

/*
 * Combines sub-progress reports into one mean value on the parent reporter.
 */
namespace FendaVia.Em2s;

/// <summary>
/// Splits a progress into sub-progresses; the progress reports the mean of their values.
/// </summary>
public sealed class ProgressAggregator
{
    private readonly ProgressReporter progress;
    private readonly List<decimal> values = [];

    public ProgressAggregator(ProgressReporter progress)
    {
        this.progress = progress;
    }

    public ProgressReporter CreateSubProgress()
    {
        lock (this.values)
        {
            // Each sub-progress captures its slot index, and slots start at zero, so parts that
            // have not reported yet pull the mean down.
            var index = this.values.Count;
            this.values.Add(decimal.Zero);

            return new ProgressReporter((value, message) =>
            {
                lock (this.values)
                {
                    this.values[index] = value;
                    // Example: two parts at 1 and 0.5 report 0.75 with the latest caller's
                    // message.
                    this.progress.Report(this.values.Average(), message);
                }
            });
        }
    }
}

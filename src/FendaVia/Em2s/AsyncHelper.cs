namespace FendaVia.Em2s;

/// <summary>
/// Runs asynchronous work from synchronous members, off the caller's synchronization context.
/// </summary>
public static class AsyncHelper
{
    public static void RunSynchronously(Func<Task> function)
    {
        Task.Run(function).GetAwaiter().GetResult();
    }

    public static T RunSynchronously<T>(Func<Task<T>> function)
    {
        return Task.Run(function).GetAwaiter().GetResult();
    }
}

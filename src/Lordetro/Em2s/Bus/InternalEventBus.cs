/*
 * Publishes an event by opening a fresh async scope from the root provider, resolving every
 * handler registered for that event type in it, and awaiting them one by one. The scope, with any
 * scoped handler dependencies, is disposed once the last handler finishes or one throws.
 */
using Microsoft.Extensions.DependencyInjection;
using FendaVia.Em2s;

namespace Lordetro.Em2s.Bus;

internal sealed class InternalEventBus : IInternalEventBus
{
    private readonly IRootServiceProvider rootServiceProvider;

    public InternalEventBus(IRootServiceProvider rootServiceProvider)
    {
        this.rootServiceProvider = rootServiceProvider;
    }

    /// <summary>
    /// The handlers are resolved in a scope of their own.
    /// </summary>
    public async Task PublishAndWaitAsync<TEvent>(TEvent @event)
    {
        await using var scope = this.rootServiceProvider.CreateAsyncScope();

        // With no handler registered for the event type, the loop does nothing and the call
        // completes at once.
        foreach (var handler in scope.ServiceProvider.GetServices<IInternalEventHandler<TEvent>>())
        {
            await handler.HandleAsync(@event);
        }
    }
}

using Microsoft.Extensions.DependencyInjection;

namespace FendaVia.Em2s;

/// <summary>
/// The application's root provider, from which singletons create their own scopes.
/// </summary>
public interface IRootServiceProvider : IServiceProvider
{
}

internal sealed class RootServiceProvider(IServiceProvider serviceProvider) : IRootServiceProvider
{
    public object? GetService(Type serviceType) => serviceProvider.GetService(serviceType);
}

public static class RootServiceProviderExtensions
{
    /// <summary>
    /// Resolves the service in a new scope, runs the action on it and disposes the scope.
    /// </summary>
    public static void RunUnderServiceScope<TService>(this IRootServiceProvider serviceProvider, Action<TService> action)
        where TService : notnull
    {
        using var scope = serviceProvider.CreateScope();
        action(scope.ServiceProvider.GetRequiredService<TService>());
    }

    public static async Task RunUnderServiceScopeAsync<TService>(this IRootServiceProvider serviceProvider, Func<TService, Task> action)
        where TService : notnull
    {
        await using var scope = serviceProvider.CreateAsyncScope();
        await action(scope.ServiceProvider.GetRequiredService<TService>());
    }
}

using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Design;
using Microsoft.Extensions.Configuration;

namespace FendaVia.Em2s;

/// <summary>
/// Design-time factory for the PostgreSQL contexts. The connection string is the
/// DefaultEm2sRepository setting of appsettings.json or of the environment.
/// </summary>
public abstract class BasePostgresDbContextFactory<TContext> : IDesignTimeDbContextFactory<TContext>
    where TContext : DbContext
{
    private readonly Func<DbContextOptions<TContext>, TContext> createContext;

    protected BasePostgresDbContextFactory(Func<DbContextOptions<TContext>, TContext> createContext)
    {
        this.createContext = createContext;
    }

    public TContext CreateDbContext(string[] args)
    {
        // The runtime turns on Npgsql's legacy timestamp behaviour, so the model is built the same
        // way here.
        AppContext.SetSwitch("Npgsql.EnableLegacyTimestampBehavior", true);

        var options = new DbContextOptionsBuilder<TContext>()
            .UseNpgsql(DesignTimeConfiguration.ConnectionString)
            .UseSnakeCaseNamingConvention();

        return this.createContext(options.Options);
    }
}

/// <summary>
/// Design-time factory for the SQL Server contexts, reading the same setting.
/// </summary>
public abstract class BaseSqlDbContextFactory<TContext> : IDesignTimeDbContextFactory<TContext>
    where TContext : DbContext
{
    private readonly Func<DbContextOptions<TContext>, TContext> createContext;

    protected BaseSqlDbContextFactory(Func<DbContextOptions<TContext>, TContext> createContext)
    {
        this.createContext = createContext;
    }

    public TContext CreateDbContext(string[] args)
    {
        var options = new DbContextOptionsBuilder<TContext>()
            .UseSqlServer(DesignTimeConfiguration.ConnectionString);

        return this.createContext(options.Options);
    }
}

internal static class DesignTimeConfiguration
{
    public static string? ConnectionString => new ConfigurationBuilder()
        .SetBasePath(AppContext.BaseDirectory)
        .AddJsonFile("appsettings.json", optional: true)
        .AddEnvironmentVariables()
        .Build()
        .GetConnectionString("DefaultEm2sRepository");
}

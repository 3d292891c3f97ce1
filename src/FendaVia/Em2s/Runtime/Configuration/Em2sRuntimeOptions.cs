using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace FendaVia.Em2s.Runtime.Configuration;

/// <summary>
/// What the registration extensions compose the back end on.
/// </summary>
public class Em2sRuntimeOptions
{
    public Em2sRuntimeOptions(IServiceCollection services, IConfiguration configuration)
    {
        this.Services = services;
        this.Configuration = configuration;
    }

    public IServiceCollection Services { get; }

    public IConfiguration Configuration { get; }

    /// <summary>
    /// The name of the connection string of the relational database.
    /// </summary>
    public string ConnectionStringName { get; set; } = "DefaultEm2sRepository";
}

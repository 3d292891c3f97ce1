/*
 * Implements the connector status service interface by forwarding each call unchanged to the
 * repository, which holds the lookup, default value and save logic.
 */
using FendaVia.Em2s;

namespace Lordetro.Em2s.Application.ConnectorStatus;

internal class ConnectorStatusService : IConnectorStatusService
{
    private readonly ConnectorStatusRepository connectorStatusRepository;

    public ConnectorStatusService(ConnectorStatusRepository connectorStatusRepository)
    {
        this.connectorStatusRepository = connectorStatusRepository;
    }

    /// <inheritdoc />
    public Task<FendaVia.Em2s.ConnectorStatus> GetConnectorStatusAsync(Guid connectorId)
    {
        return connectorStatusRepository.GetConnectorStatusAsync(connectorId);
    }

    /// <inheritdoc />
    public Task SetConnectorStatusAsync(Guid connectorId, FendaVia.Em2s.ConnectorStatus status)
    {
        return connectorStatusRepository.SetConnectorStatusAsync(connectorId, status);
    }
}

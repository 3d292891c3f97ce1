namespace FendaVia.Em2s;

public interface IConnectorStatusService
{
    /// <summary>
    /// The default status for a connector with none stored.
    /// </summary>
    Task<ConnectorStatus> GetConnectorStatusAsync(Guid connectorId);

    Task SetConnectorStatusAsync(Guid connectorId, ConnectorStatus status);
}

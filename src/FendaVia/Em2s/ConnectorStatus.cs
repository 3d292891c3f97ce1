namespace FendaVia.Em2s;

/// <summary>
/// Status of a connector; Unknown for a connector never reported.
/// </summary>
public enum ConnectorStatus
{
    Unknown,
    Connected,
    Disconnected,
}

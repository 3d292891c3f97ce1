/*
 * Pairs a connector's Guid, fixed once initialized, with a status that can still be changed
 * afterwards.
 */
using System;
using FendaVia.Em2s;

namespace Lordetro.Em2s.Application.ConnectorStatus;

internal record ConnectorStatusModel
{
    public ConnectorStatusModel() { }

    public Guid ConnectorId { get ; init; }

    public FendaVia.Em2s.ConnectorStatus Status { get; set; }
}

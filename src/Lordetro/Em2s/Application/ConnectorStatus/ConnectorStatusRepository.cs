/*
 * Reads and upserts connector status rows through the injected context; both public methods share
 * one lookup by ConnectorId, and each set saves at once.
 */
using Microsoft.EntityFrameworkCore;
using FendaVia.Em2s;

namespace Lordetro.Em2s.Application.ConnectorStatus;

internal class ConnectorStatusRepository
{
    private readonly ConnectorStatusDbContext dbContext;

    public ConnectorStatusRepository(ConnectorStatusDbContext dbContext)
    {
        this.dbContext = dbContext;
    }

    public async Task<FendaVia.Em2s.ConnectorStatus> GetConnectorStatusAsync(Guid connectorId)
    {
        var model = await GetConnectorStatusInternalAsync(connectorId);
        // A connector with no stored row reports the default ConnectorStatus value instead of
        // null.
        return model?.Status ?? default;
    }

    public async Task SetConnectorStatusAsync(Guid connectorId, FendaVia.Em2s.ConnectorStatus status)
    {
        var existingModel = await GetConnectorStatusInternalAsync(connectorId);
        // Insert when no row exists, otherwise change the row that the lookup returned; both
        // branches end in the same SaveChangesAsync call.
        if (existingModel == null)
        {
            var entity = new ConnectorStatusModel
            {
                ConnectorId = connectorId,
                Status = status
            };

            await dbContext.ConnectorStatus.AddAsync(entity);
        }
        else
        {
            existingModel.Status = status;
            dbContext.ConnectorStatus.Update(existingModel);
        }

        await dbContext.SaveChangesAsync();
    }

    private Task<ConnectorStatusModel?> GetConnectorStatusInternalAsync(Guid connectorId)
    {
        return dbContext.ConnectorStatus
            .Where(status => status.ConnectorId == connectorId)
            .FirstOrDefaultAsync();
    }
}

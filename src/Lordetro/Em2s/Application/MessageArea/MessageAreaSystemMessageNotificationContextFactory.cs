/*
 * Hands BasePostgresDbContextFactory a delegate that builds
 * MessageAreaSystemMessageNotificationContext from the options the base class supplies; the class
 * is excluded from coverage.
 */
using System.Diagnostics.CodeAnalysis;
using FendaVia.Em2s;

namespace Lordetro.Em2s.Application.MessageArea;

[ExcludeFromCodeCoverage]
internal class MessageAreaSystemMessageNotificationContextFactory : BasePostgresDbContextFactory<MessageAreaSystemMessageNotificationContext>
{
    public MessageAreaSystemMessageNotificationContextFactory() : base(opt => new MessageAreaSystemMessageNotificationContext(opt)) { }
}

/*
 * Hands BasePostgresDbContextFactory a delegate that builds
 * MessageAreaUserMessageNotificationContext from the options the base class supplies; the class is
 * excluded from coverage.
 */
using FendaVia.Em2s;
using System.Diagnostics.CodeAnalysis;

namespace Lordetro.Em2s.Application.MessageArea;

[ExcludeFromCodeCoverage]
internal class MessageAreaUserMessageNotificationContextFactory : BasePostgresDbContextFactory<MessageAreaUserMessageNotificationContext>
{
    public MessageAreaUserMessageNotificationContextFactory() : base(opt => new MessageAreaUserMessageNotificationContext(opt)) { }
}

/*
 * Declares a disposable repository that returns entities matching an ObjectCriteria as a query.
 */
using System.Linq;

namespace FendaVia.Em2s.Entities
{
    public interface IEntityDocumentRepository : System.IDisposable
    {
        public IQueryable<EntityBase> GetEntitiesByCriteria(ObjectCriteria criteria);
    }
}

/*
 * Declares an infrastructure class that holds no state or behavior.
 */
namespace Lordetro.Em2s.Application.Foundation.Infrastructure
{
    public class Em2sInfrastructure 
    {
        public Em2sInfrastructure()
        {
        }
    }
}

/*
 * A service whose Initialize only starts its work: it is ready once it has called Send, which
 * tells its receivers (the service context) that its data has arrived.
 */
using MideTra.Services;

namespace Game.Services
{
	public interface IAsyncService : IService, ISender
	{
	}
}

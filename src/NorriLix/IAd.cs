/*
 * Ad contract: a synchronous readiness check plus an awaitable Show returning a bool.
 */
using System.Threading.Tasks;

namespace NorriLix
{

	public interface IAd
	{
		Task<bool> Show();
		bool IsReady();
	}
}

/*
 * Purchase contract: awaitable purchase by product ID, plus a synchronous restore.
 */
using System.Threading.Tasks;

namespace NorriLix
{
	public interface IIAP
	{
		Task<AgentResponse> Purchase(string productId);
		void Restore();
	}
}

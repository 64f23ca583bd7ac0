/*
 * Backend contract covering profile load and save, user and score submission, leaderboards, gifts,
 * sign-in and path-based value storage, with most calls awaitable and returning a bool or an
 * AgentResponse.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace NorriLix
{
	public interface ICloud
	{
		string UserId { get;}
		Task<bool> LoadProfile();
		Task<bool> SaveProfile();

		Task<AgentResponse> SubmitUser(Dictionary<string, string> data);
		Task<AgentResponse> SubmitScore(Dictionary<string, string> data);
		Task<AgentResponse> GetTopPlayers(string network, int limit);
		Task<AgentResponse> GetTopFriends(string network, int limit);
		Task<AgentResponse> SendGift(string receiverId, string network, string payload);
		Task<bool> GetGift();
		Task<bool>  UpdateGift(bool accept, string requestId);

		Task<string> SignIn(string email, string password);

		/// <summary>
		/// Typed as object, so callers must cast it to the concrete database type.
		/// </summary>
		object DB {get;}

		Task<AgentResponse> SetValueAsync (string path, object value);
		Task<AgentResponse> GetValueAsync (string path);

		
	}
}

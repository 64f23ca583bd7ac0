/*
 * Social network contract in which every method except GetProfilePicture is awaitable and returns
 * a bool success flag.
 */
using UnityEngine;
using System.Threading.Tasks;

namespace NorriLix
{
	public interface ISocial
	{
		Task<bool> Login(string username, string password);
		Task<bool> Logout();
		Task<bool> PostRecommend();
		Task<bool> PostScore(int score);
		Task<bool> PostAchievement(string id);
		Task<bool> Invite();

		void GetProfilePicture(string userId, Texture2D picture);
	}
}

// Stands in for UnityEngine.SocialPlatforms: the leaderboard scopes the game's services pass around.
namespace UnityEngine.SocialPlatforms
{
	public enum UserScope { Global, FriendsOnly }

	public enum TimeScope { Today, Week, AllTime }
}

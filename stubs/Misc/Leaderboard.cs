// Stand-in for the leaderboard client types that UIChallenge names through using aliases (Leaderboard.GameScore,
// Leaderboard.BestScoresResponse; origin unknown): only named, never used.
namespace Leaderboard
{
	public class GameScore
	{
	}

	public class BestScoresResponse
	{
	}
}

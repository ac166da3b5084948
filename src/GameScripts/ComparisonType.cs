// How a leaderboard ranks its scores: GREATER puts the highest first, LESS the lowest (a fastest time).
public enum ComparisonType
{
	GREATER,
	LESS
}

using Xunit;

// CharacterDefines packs a daily challenge result (time, character, hat) into one leaderboard score.
public class ScoreEncodingTests
{
	[Fact]
	public void PackedScoreDecodesToWhatWasPacked()
	{
		long score = CharacterDefines.EncodeScore(83456, 12, HatDefines.HatId.CROWN);

		// The out overload also returns the character and the hat packed with the time.
		CharacterDefines.DecodeScore(score, out int time, out int character, out HatDefines.HatId hat);
		Assert.Equal(83456, time);
		Assert.Equal(12, character);
		Assert.Equal(HatDefines.HatId.CROWN, hat);
		Assert.Equal(83456, CharacterDefines.DecodeScore(score));
		Assert.InRange(score, 0, int.MaxValue);		// saved and submitted as a 32 bit value
	}

	[Fact]
	public void PackedScoresOrderByTimeWhateverTheCharacter()
	{
		long faster = CharacterDefines.EncodeScore(60000, 200, HatDefines.HatId.JOB);
		long slower = CharacterDefines.EncodeScore(60001, 0, HatDefines.HatId.NONE);
		// Only a time, so there is no character and no hat.
		long world = CharacterDefines.EncodeScore(60000);

		// Time ranks above the other fields: one more unit of time is worse than any character or
		// hat.
		Assert.True(faster < slower);
		Assert.True(world <= faster);
		CharacterDefines.DecodeScore(world, out int time, out int character, out HatDefines.HatId hat);
		Assert.Equal(60000, time);
		Assert.Equal(-1, character);	// no character: GetCharacterByIndex answers null
	}
}

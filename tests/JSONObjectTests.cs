/*
 * Checks that JSONObjectProtostar values survive being printed to text and parsed back with
 * Create(text, -2), keeping their values, key order and printed form. Empty, null or malformed
 * text yields a false value with an empty list that still accepts fields. GetField fills its ref
 * only for a present field of the matching type, and otherwise returns false and leaves the ref
 * unchanged.
 */
using Xunit;

// The JSON text the game keeps in GameSave strings (equipped hats, pachinko collectibles, stats, deferred purchases).
public class JSONObjectTests
{
	[Fact]
	public void NestedObjectSurvivesPrintAndParse()
	{
		JSONObjectProtostar hats = JSONObjectProtostar.Create();
		hats.SetField("kong", "crown");
		// The quotes, the accented letter and the newline test escaping on print and unescaping on
		// parse.
		hats.SetField("name \"quoted\" é", "hat\nline");
		JSONObjectProtostar root = JSONObjectProtostar.Create();
		root.AddField("hats", hats);
		root.AddField("count", 3);
		JSONObjectProtostar purchases = JSONObjectProtostar.Create();
		purchases.Add("coins_1");
		purchases.Add("theme_2");
		root.AddField("deferred", purchases);

		string saved = root.ToString();
		JSONObjectProtostar loaded = JSONObjectProtostar.Create(saved, -2);

		Assert.Equal("crown", loaded["hats"]["kong"].str);
		Assert.Equal("hat\nline", loaded["hats"]["name \"quoted\" é"].str);
		Assert.Equal(3, (int)loaded["count"].n);
		Assert.Equal(new[] { "coins_1", "theme_2" }, loaded["deferred"].list.ConvertAll(j => j.str));
		Assert.Equal(new[] { "hats", "count", "deferred" }, loaded.keys);
		// Reprinting the parsed value gives the saved text exactly, so the round trip is stable.
		Assert.Equal(saved, loaded.Print(false));
	}

	[Theory]
	[InlineData("")]
	[InlineData(null)]
	[InlineData("{not json")]
	public void NothingSavedYetReadsAsAnEmptyValueThatTakesFields(string saved)
	{
		JSONObjectProtostar collectibles = JSONObjectProtostar.Create(saved, -2);
		Assert.False((bool)collectibles);
		Assert.Empty(collectibles.list);
		Assert.False(collectibles.HasField("banana"));

		collectibles.AddField("banana", 1);
		Assert.True(collectibles.HasField("banana"));
		Assert.Equal("{\"banana\":1}", collectibles.ToString());
	}

	[Fact]
	public void GetFieldReadsOnlyAFieldOfItsType()
	{
		JSONObjectProtostar data = JSONObjectProtostar.Create("{\"adInterval\":90,\"promo.coins\":\"coinDouble\"}");
		int interval = 0;
		string promo = null;
		Assert.True(data.GetField(ref interval, "adInterval"));
		Assert.Equal(90, interval);
		Assert.True(data.GetField(ref promo, "promo.coins", null));
		Assert.Equal("coinDouble", promo);
		// "promo.coins" holds a string, so the int read fails and interval keeps 90.
		Assert.False(data.GetField(ref interval, "promo.coins"));
		Assert.False(data.GetField(ref promo, "missing", null));
		Assert.Equal(90, interval);
		Assert.Equal("coinDouble", promo);
	}
}

using UnityEngine;
using Xunit;

// ExtensionsColor.HexToColor: the live event colour from "#RRGGBB", "0xRRGGBB" or with an alpha byte.
public class ColourTests
{
	[Theory]
	[InlineData("#FF8000", 255, 128, 0, 255)]
	[InlineData("0x00ff00", 0, 255, 0, 255)]
	[InlineData("#10203080", 16, 32, 48, 128)]
	public void HexToColorReadsEachByte(string hex, byte r, byte g, byte b, byte a)
	{
		Color32 c = ExtensionsColor.HexToColor(hex);
		Assert.Equal(new Color32(r, g, b, a), c);
	}
}

using System.Collections.Generic;
using System.Text;

/// <summary>
/// Based upon the values for ItemType.Hat.  
/// Indicates the important design values such as the sprite names that the
/// character attachments use to alternate their looks at runtime.
/// </summary>
public class HatDefines
{
	//consistent with item id enum strings but annoyingly here to avoid iteration
	private static string[] m_characterHatIds = new string[] { string.Empty, "xmas", "carn", "west",  "sun", "pirate", "crown", "job" };
	/// <summary>
	/// Shared by GetBaseId and GetLimbId and cleared on each call, so those calls must not overlap
	/// across threads.
	/// </summary>
	private static StringBuilder m_idBuilder = new StringBuilder(16);

	/// <summary>
	/// All the kongs hat types so far.  Mapped in the data file and their item data rows.
	/// </summary>
	public enum HatId :int
	{
		/// <summary>no hat</summary>
		NONE = 0,
		/// <summary>Christmas hat.</summary>
		FIRST_NON_NULL = CHRISTMAS_HAT,
		/// <summary>
		/// Each value is both an index into m_characterHatIds and the bit position in unlock masks.
		/// Keep the enum and the array in step.
		/// </summary>
		CHRISTMAS_HAT = 1,	//seasonal hat
		CARNIVAL = 2,		//seasonal hat
		WEST = 3,			//regular hat
		SUNNIES = 4,		//regular hat
		PIRATE = 5,			//regular hat
		CROWN = 6,			//premium hat
		JOB = 7,			//premium hat
		/// <summary>
		/// Equals the array length, 8. TOTAL or above indexes past the array in GetBaseId and
		/// GetLimbId.
		/// </summary>
		TOTAL = JOB + 1
	}

	/// <summary>
	/// Prize, achievement, and system information about the hat. 
	/// Unused physically in the data files and often used interchangeably though there are subtle and
	/// not so subtle differences.
	/// </summary>
	public enum HatOccurence :int
	{
		NONE = 0,
		REGULAR = 1,
		SEASONAL = 2,
		PREMIUM = 3
	}

	/// <summary>Whether to localize or do anything with the hat's character.</summary>
	public const string HAT = "hat";

	private const string ID_BASE = "Base";
	private const string ID_LIMB = "Limb";

	/// <summary>Gets the base id.</summary>
	/// <returns>The base id.</returns>
	/// <param name="hat">Hat.</param>
	public static string GetBaseId(HatId hat) 			
	{
		// Example: WEST gives "westBase".
		m_idBuilder.Clear();
		m_idBuilder.Append( m_characterHatIds[ (int)hat ] );
		m_idBuilder.Append( ID_BASE );
		return m_idBuilder.ToString();
	}

	public static string GetLimbId(HatId hat)
	{
		m_idBuilder.Clear();
		m_idBuilder.Append( m_characterHatIds[ (int)hat ] );
		m_idBuilder.Append( ID_LIMB );
		return m_idBuilder.ToString();
	}

	/// <summary>Determines if the hat is in the field.</summary>
	/// <returns><c>true</c> if car hat is in the field; otherwise, <c>false</c>.</returns>
	/// <param name="field">Field.</param>
	/// <param name="hat">Hat.</param>
	public static bool HasHatBit(int field, HatId hat)
	{
		// Shifts by the enum value, so PIRATE tests 32. A field of 40 holds WEST (8) and PIRATE.
		return (field & (1 << (int)hat) ) > 0;
	}

	/// <summary>
	/// sets an additive bit so that the hat is in the field.
	/// </summary>
	/// <param name="field">Field.</param>
	/// <param name="hat">Hat.</param>
	public static void AddHatBit(ref int field, HatId hat)
	{
		// OR is idempotent, so adding a hat that is already present leaves the field unchanged.
		field = field | (1 << (int)hat);
	}

	/// <summary>
	/// these are not indexes exactly because we are using bitmasking
	/// we want to keep the same values between the native code and c#
	/// so these must be exposed for cast clarity
	/// </summary>
	internal static HatId ToHatId(string id)
	{
		// Exact, case-sensitive match. An unknown or null id falls through to NONE.
		for (int i = 0; i < m_characterHatIds.Length; ++i)
		{
			if ( m_characterHatIds[i] == id )
			{
				return (HatId)i;
			}
		}

		return HatId.NONE;
	}

	internal static string ToString(HatId id)
	{
		return m_characterHatIds[m_characterHatIds.ClampRange( (int)id ) ];
	}

	/// <summary>
	/// this is a field of bits with a 1 or a 0 for each hatId which indicate if theyre all unlocked or not
	/// theres a corresponding list of item bits that match the hatId, calc bits does this, which
	/// essentially makes the switches from all hats being off to all hats being on in the proper place
	/// to update a player's status
	/// </summary>
	internal static int CalcAddedBits(int prevBits, int unlockBits)
	{
		// Bits set in unlockBits but not in prevBits. With prev 8 and unlock 40 the result is 32.
		// Cleared bits are not reported.
		return ~prevBits & unlockBits;
	}

	/// <summary>
	/// Gets the bits from a string that a client can send up.  Not every hat actually exists in the item list
	/// and it would have been a lot of text to send 7 item ids when we can pack it all up in a single bit mask.
	/// This will convert that csv string down into a bit mask.
	/// </summary>
	internal static int GetBitsFromCSV(string hatsStr)
	{
		int bits = 0;
		// Entries are not trimmed, so " west" is dropped. "west,pirate" gives 40, and a duplicate
		// sets the same bit once.
		string[] ids = hatsStr.Split(',');

		foreach (string id in ids)
		{
			var hat = HatDefines.ToHatId(id);
			
			if (hat != HatDefines.HatId.NONE)
			{
				HatDefines.AddHatBit(ref bits, hat);
			}
		}

		return bits;
	}

	/// <summary>Pull the item's customdata out of a dictionary and return the bits associated with it; or zero.</summary>
	/// <returns>The bits item custom data.</returns>
	/// <param name="customData">Custom data.</param>
	/// <param name="equipped">Equipped.</param>
	internal static int GetBitsItemCustomData(Dictionary<string, string> customData, ref HatId equipped)
	{
		string bitsStr;	
		int bits = 0;
		customData.TryGetValue(BackendDefines.ITEM_CUSTOM_DATA_KEY_UNLOCK_BITS, out bitsStr);
		// A missing key leaves bitsStr null, and a non-numeric value fails to parse. Both yield 0.
		int.TryParse(bitsStr, out bits);
		return bits;
	}

	/// <summary>from the bits (zip/compressed) get the hats raw data out so it can be sent to a data requestor</summary>
	/// <returns>The custom data from bits.</returns>
	/// <param name="bits">Bits.</param>
	internal static Dictionary<string, string> GetCustomDataFromBits(int bits)
	{
		// A value of 1 or less (NONE's bit alone, nothing, or negative) returns null instead of a
		// dictionary.
		if (bits > 1)
		{
			var data = new Dictionary<string, string>();
			data[BackendDefines.ITEM_CUSTOM_DATA_KEY_UNLOCK_BITS] = bits.ToString();
			return data;
		}

		return null;
	}
}

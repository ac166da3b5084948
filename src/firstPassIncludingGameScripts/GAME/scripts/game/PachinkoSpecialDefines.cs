/*
 * Term keys, a character id, sound names and hint keys for the special pachinko; the static fields
 * can be reassigned at runtime, while the const ones are fixed at compile time.
 */
using UnityEngine;
public class PachinkoSpecialDefines
{
    public static string SPECIAL_PACHINKO_PROMPT_TITLE = "GAME/DRAGON_PROMPT_TITLE";
    public static string SPECIAL_PACHINKO_PROMPT_MSG = "GAME/DRAGON_PROMPT_BODY";
    public const string CHARACTER_DRAGON = "dragon";
    public static string SOUND_RARE_WIN = "dragonWin";
    public static string SOUND_RARE_SMALL_BUMPER = "dragonGong";
    public const string HINT_DRAGON_IN_PACHINKO = "pachinkoDragon";
    public const string HINT_PACHINKO_SPECIAL = "pachinkoSpecial";
}

// The PlayFab virtual currency codes the game holds (Inventory's ServerCurrency records).
public static class CurrencyCodes
{
    public const string COINS = "cn";
    public const string BOOSTS = "bo";
    public const string REVIVES = "rv";

    // the currency's name in the current language; null for a code the game doesn't know
    public static string GetDisplayString(string code)
    {
        switch (code)
        {
            case COINS:
                return StringTable.Localise(TermDefines.COINS);
            case BOOSTS:
                return StringTable.Localise(TermDefines.BOOSTS);
            case REVIVES:
                return StringTable.Localise(TermDefines.REVIVE);
            default:
                return null;
        }
    }
}

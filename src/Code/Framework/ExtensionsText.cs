public static class ExtensionsText
{
    public static string Localise(this string me)
    {
        return StringTable.Localise(me);
    }

    // SetLocalisionTerm and SetTextNonLocalised (Text) are in StringTable, which keeps each Text's term
}

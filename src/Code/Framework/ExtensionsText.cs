public static class ExtensionsText
{
    public static string Localise(this string me)
    {
        return StringTable.Localise(me);
    }

    // SetLocalisionTerm and SetTextNonLocalised are StringTable's
}

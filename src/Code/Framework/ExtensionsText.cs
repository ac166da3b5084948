using I2.Loc;
using UnityEngine.UI;

public static class ExtensionsText
{
    public static string Localise(this string me)
    {
        return StringTable.Localise(me);
    }

    // the text shows the term in the current language; a Localize on it follows the term from now on
    public static void SetLocalisionTerm(this Text me, string term)
    {
        Localize localize = me.GetComponent<Localize>();
        if (localize != null)
        {
            localize.enabled = true;
            localize.SetTerm(term);
        }
        me.text = StringTable.Localise(term);
    }

    // the text shows this exact string; a Localize on it stops rewriting it
    public static void SetTextNonLocalised(this Text me, string text)
    {
        Localize localize = me.GetComponent<Localize>();
        if (localize != null)
        {
            localize.enabled = false;
        }
        me.text = text;
    }
}

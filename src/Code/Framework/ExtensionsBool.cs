/*
 * Maps a bool to a sign, with true giving 1 and false giving -1, as a float or an int.
 */
using UnityEngine;

public static class ExtensionsBool
{
    public static float ToPlusMinusFloat(this bool me)
    {
        return (me == true) ? 1f : -1f;
    }

    public static int ToPlusMinusInt(this bool me)
    {
        return (me == true) ? 1 : -1;
    }
}

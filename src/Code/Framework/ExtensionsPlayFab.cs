/*
 * Reads a PlayFab JsonObject field as a string, int or bool; each overload returns false with
 * null, 0 or false when the object is null or the field is missing or null.
 */
using System;
using PlayFab.Json;

public static class ExtensionsPlayFab
{
    // a cloud script result's field as text: a string as it is, anything else (number, nested object) as its JSON
    public static bool TryGetValue(this JsonObject me, string key, out string value)
    {
        object field;
        if (me != null && me.TryGetValue(key, out field) && field != null)
        {
            value = field as string ?? JsonWrapper.SerializeObject(field);
            return true;
        }
        value = null;
        return false;
    }

    public static bool TryGetValue(this JsonObject me, string key, out int value)
    {
        object field;
        if (me != null && me.TryGetValue(key, out field) && field != null)
        {
            // Convert.ToInt32 takes the boxed number whatever its numeric type, rounding a
            // fraction to the nearest integer (ties to even), and throws on text that is not a
            // number.
            value = Convert.ToInt32(field);
            return true;
        }
        value = 0;
        return false;
    }

    public static bool TryGetValue(this JsonObject me, string key, out bool value)
    {
        object field;
        if (me != null && me.TryGetValue(key, out field) && field != null)
        {
            // Convert.ToBoolean accepts a boxed bool or number (non-zero is true) and the text
            // "true" or "false"; other text throws.
            value = Convert.ToBoolean(field);
            return true;
        }
        value = false;
        return false;
    }
}

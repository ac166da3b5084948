/*
 * Extension helpers for Unity colours: a lerp wrapper, setters that change a Color or Color32 in
 * place through a ref receiver, and a parser that turns a hex string into a Color.
 */
using UnityEngine;
using System;

public static class ExtensionsColor
{

    public static Color LerpTo(this Color col, Color target, float amount)
    {
        return Color.Lerp(col, target, amount);
    }

    /// <summary>
    /// Because the receiver is ref, this needs a variable or field, not a property's returned copy.
    /// Alpha is left unchanged.
    /// </summary>
    public static void Set(this ref Color col, float r, float g, float b)
    {
        col.r = r;
        col.g = g;
        col.b = b;
    }
    public static void Set(this ref Color col, float r, float g, float b, float a)
    {
        col.r = r;
        col.g = g;
        col.b = b;
        col.a = a;
    }

    public static void SetAlpha(this ref Color col, float a)
    {
        col.a = a;
    }

    public static void Set(this ref Color32 col, byte r, byte g, byte b)
    {
        col.r = r;
        col.g = g;
        col.b = b;
    }
    public static void Set(this ref Color32 col, byte r, byte g, byte b, byte a)
    {
        col.r = r;
        col.g = g;
        col.b = b;
        col.a = a;
    }

    public static void SetAlpha(this ref Color32 col, byte a)
    {
        col.a = a;
    }

    public static Color HexToColor(string hex)
    {
        // Removes "0x" and "#" anywhere in the string. The first six digits give R, G and B. Alpha
        // is read only when exactly eight digits remain, otherwise it is 255. For example,
        // "#FF800080" gives 255,128,0,128.
        hex = hex.Replace("0x", string.Empty);
        hex = hex.Replace("#", string.Empty);
        byte a = 255;
        byte r = byte.Parse(hex.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
        byte g = byte.Parse(hex.Substring(2, 2), System.Globalization.NumberStyles.HexNumber);
        byte b = byte.Parse(hex.Substring(4, 2), System.Globalization.NumberStyles.HexNumber);
        if (hex.Length == 8)
        {
            a = byte.Parse(hex.Substring(6, 2), System.Globalization.NumberStyles.HexNumber);
        }
        // The Color32 converts implicitly to Color, dividing each byte by 255.
        return new Color32(r, g, b, a);
    }
}

using System;
using System.Diagnostics.CodeAnalysis;
using UnityEngine;
using System.Text.RegularExpressions;

using VDConstants;
using System.Collections.Generic;
using SimpleJSON;
using System.Text;

/// <summary>
/// In the binary layouts, each float takes 4 bytes in the running machine's byte order
/// (BitConverter), with components in order. Vector2 is 8 bytes, Vector3 12 and Color 16 (r, g, b,
/// a).
/// </summary>
public static class CustomExtensionMethods
{
    #region Extensiones de Vector3

    /// <summary>
    /// Serialize the current vector3
    /// </summary>
    /// <param name="vector"></param>
    /// <returns></returns>
    public static byte[] Serialize(this Vector3 vector)
    {
        int total = 12; // 3 floats de 32 bits --> 3 * 4 * 8 = 96 bits  --> 12 byte[]
        byte[] bytes = new byte[total];
        for (int byteIndex = 0, vectorIndex = 0; byteIndex < total && vectorIndex < 3; byteIndex += 4, vectorIndex++)
        {
            // The Vector3 indexer maps 0, 1, 2 to x, y, z, so x lands at bytes 0-3 and z at bytes
            // 8-11.
            BitConverter.GetBytes(vector[vectorIndex]).CopyTo(bytes, byteIndex);
        }
        return bytes;
    }

    /// <summary>
    /// Deserialize the specified byte in a Vector3
    /// </summary>
    /// <param name="vector"></param>
    /// <param name="data"></param>
    /// <returns></returns>
    public static Vector3 Deserialize(this Vector3 vector, byte[] data)
    {
        int total = 12; // 3 floats de 32 bits --> 3 * 4 * 8 = 96 bits  --> 12 byte[]
        // The extended value is ignored and only data is read. Data shorter than 12 bytes, or
        // null, makes BitConverter throw.
        float[] deserialized = new float[3];
        for (int byteIndex = 0, vectorIndex = 0; byteIndex < total && vectorIndex < 3; byteIndex += 4, vectorIndex++)
        {
            deserialized[vectorIndex] = BitConverter.ToSingle(data, byteIndex);
        }
        return new Vector3(deserialized[0], deserialized[1], deserialized[2]);
    }

    /// <summary>
    /// Deserialize the specified node JSON in a Vector3
    /// </summary>
    /// <param name="vector"></param>
    /// <param name="node"></param>
    /// <returns></returns>
    public static Vector3 Deserialize(this Vector3 vector, JSONNode node)
    {
        // The node must be an array of at least three numeric values. InvariantCulture keeps "1.5"
        // parsing the same on a device set to a decimal-comma language.
        float[] values = new float[3];
        for (int i = 0; i < values.Length; i++)
           values[i] = Convert.ToSingle(node[i].Value, System.Globalization.CultureInfo.InvariantCulture);

        return new Vector3(values[0], values[1], values[2]);
    }
    #endregion Extensiones de Vector3

    #region Extensiones de Vector2

    /// <summary>
    /// Serialize the current vector2
    /// </summary>
    /// <param name="vector"></param>
    /// <returns></returns>
    public static byte[] Serialize(this Vector2 vector)
    {
        int total = 8; // 2 floats de 32 bits --> 2 * 4 * 8 = 64 bits  --> 8 byte[]
        byte[] bytes = new byte[total];
        for (int byteIndex = 0, vectorIndex = 0; byteIndex < total && vectorIndex < 2; byteIndex += 4, vectorIndex++)
        {
            BitConverter.GetBytes(vector[vectorIndex]).CopyTo(bytes, byteIndex);
        }
        return bytes;
    }

    /// <summary>
    /// Deserialize the specified byte in a Vector2
    /// </summary>
    /// <param name="vector"></param>
    /// <param name="data"></param>
    /// <returns></returns>
    public static Vector2 Deserialize(this Vector2 vector, byte[] data)
    {
        int total = 8; // 2 floats de 32 bits --> 2 * 4 * 8 = 64 bits  --> 8 byte[]
        // Needs at least 8 bytes. Any bytes past the eighth are ignored.
        float[] deserialized = new float[2];
        for (int byteIndex = 0, vectorIndex = 0; byteIndex < total && vectorIndex < 2; byteIndex += 4, vectorIndex++)
        {
            deserialized[vectorIndex] = BitConverter.ToSingle(data, byteIndex);
        }
        return new Vector2(deserialized[0], deserialized[1]);
    }
    #region ShapePoints

    /// <summary>
    /// Serialize arrangement of vectors2
    /// </summary>
    /// <param name="vectors"></param>
    /// <returns></returns>
    public static List<byte[]> Serialize(this Vector2[] vectors)
    {
        // Null gives null and an empty array gives an empty list. Each vector becomes its own
        // 8-byte array, not one shared buffer.
        if (vectors != null)
        {
            int total = 8; // 2 floats de 32 bits --> 2 * 4 * 8 = 64 bits  --> 8 byte[]
            List<byte[]> vectorsSerialized = new List<byte[]>();
            foreach (Vector2 vector2 in vectors)
            {
                byte[] bytes = new byte[total];
                for (int byteIndex = 0, vectorIndex = 0; byteIndex < total && vectorIndex < 2; byteIndex += 4, vectorIndex++)
                {
                    BitConverter.GetBytes(vector2[vectorIndex]).CopyTo(bytes, byteIndex);
                }
                vectorsSerialized.Add(bytes);
            }
            return vectorsSerialized;
        }
        else
            return null;
    }

    /// <summary>
    /// Deserialize arrangement of vectors previsuly serialized.
    /// </summary>
    /// <param name="vectors"></param>
    /// <param name="data"></param>
    /// <returns></returns>
    public static Vector2[] Deserialize(this Vector2[] vectors, List<byte[]> data)
    {
        // Null gives null. Each entry must hold at least 8 bytes, and the result has one vector
        // per entry, in order.
        if (data != null)
        {
            Vector2[] vectorsDeserialized = new Vector2[data.Count];
            for (int i = 0; i < data.Count; i++)
            {
                int total = 8; // 2 floats de 32 bits --> 2 * 4 * 8 = 64 bits  --> 8 byte[]
                float[] deserialized = new float[2];
                for (int byteIndex = 0, vectorIndex = 0; byteIndex < total && vectorIndex < 2; byteIndex += 4, vectorIndex++)
                {
                    deserialized[vectorIndex] = BitConverter.ToSingle(data[i], byteIndex);
                }
                vectorsDeserialized[i] = new Vector2(deserialized[0], deserialized[1]);
            }
            return vectorsDeserialized;
        }
        else
            return null;
    }
    #endregion
    #endregion Extensiones de Vector2

    #region Extensiones del Color
    
    /// <summary>
    /// Serialize the specified color
    /// </summary>
    /// <param name="color"></param>
    /// <returns></returns>
    public static byte[] Serialize(this Color color)
    {
        int total = 16; // 4 floats de 32 bits --> 4 * 4 * 8 = 128 bits  --> 16 byte[]
        byte[] bytes = new byte[total];
        for (int byteIndex = 0, vectorIndex = 0; byteIndex < total && vectorIndex < 4; byteIndex += 4, vectorIndex++)
        {
            BitConverter.GetBytes(color[vectorIndex]).CopyTo(bytes, byteIndex);
        }
        return bytes;
    }


    /// <summary>
    /// Serialize the specified nullable color
    /// </summary>
    /// <param name="color"></param>
    /// <returns></returns>
    public static byte[] Serialize(this Color? color)
    {
        // Null gives null instead of 16 bytes, and the nullable Deserialize turns null back into
        // null.
        if (color != null)
        {
            int total = 16; // 4 floats de 32 bits --> 4 * 4 * 8 = 128 bits  --> 16 byte[]
            byte[] bytes = new byte[total];
            for (int byteIndex = 0, vectorIndex = 0; byteIndex < total && vectorIndex < 4; byteIndex += 4, vectorIndex++)
            {
                BitConverter.GetBytes(color.Value[vectorIndex]).CopyTo(bytes, byteIndex);
            }
            return bytes;
        }
        else
            return null;
    }

    /// <summary>
    /// Deserializes the specified bytes to a Color
    /// </summary>
    /// <param name="color"></param>
    /// <param name="data"></param>
    /// <returns></returns>
    public static Color Deserialize(this Color color, byte[] data)
    {
        int total = 16;
        float[] deserialized = new float[4];
        for (int byteIndex = 0, vectorIndex = 0; byteIndex < total && vectorIndex < 4; byteIndex += 4, vectorIndex++)
        {
            deserialized[vectorIndex] = BitConverter.ToSingle(data, byteIndex);
        }
        return new Color(deserialized[0], deserialized[1], deserialized[2], deserialized[3]);
    }

    /// <summary>
    /// DSerializes the specified bytes into a nullable color
    /// </summary>
    /// <param name="color"></param>
    /// <param name="data"></param>
    /// <returns></returns>
    public static Color? Deserialize(this Color? color, byte[] data)
    {
        if (data != null)
        {
            int total = 16;
            float[] deserialized = new float[4];
            for (int byteIndex = 0, vectorIndex = 0; byteIndex < total && vectorIndex < 4; byteIndex += 4, vectorIndex++)
            {
                deserialized[vectorIndex] = BitConverter.ToSingle(data, byteIndex);
            }
            return new Color(deserialized[0], deserialized[1], deserialized[2], deserialized[3]);
        }
        else
            return null;
    }

    /// <summary>
    /// Transforme la couleur de la plage 0-255 vers la plage de 0-1 (si c'est pas deja le cas)
    /// </summary>
    /// <param name="color"></param>
    /// <returns></returns>
    public static Color GetColorFromZeroToOne(this Color color)
    {
        // All four channels are scaled only when any of them is above 1. For example, (255, 128,
        // 0, 1) becomes about (1, 0.50, 0, 0.004). A colour already within 0 to 1 comes back
        // unchanged, so (1, 1, 1, 1) meant as 0-255 is not scaled.
        if (color.r > 1 || color.g > 1 || color.b > 1 || color.a > 1)
        {
            const float DIVIDE_TO_NORMALIZE_ZERO_ONE = 1f / 255f;
            float r = color.r * DIVIDE_TO_NORMALIZE_ZERO_ONE;
            float g = color.g * DIVIDE_TO_NORMALIZE_ZERO_ONE;
            float b = color.b * DIVIDE_TO_NORMALIZE_ZERO_ONE;
            float a = color.a * DIVIDE_TO_NORMALIZE_ZERO_ONE;
            color = new Color(r, g, b, a);
        }
        return color;
    }

    #endregion Extensiones del Color

    /// <summary>
    /// Decodes encoded HTML characters.
    /// </summary>
    /// <param name="source">Source string.</param>
    /// <returns>String with decoded HTML characters.</returns>
    public static string DecodeHtmlChars(this string source)
    {
        int shift;
        Regex re;
        const string DECIMAL_PATTERN = "(&#([0-9]+);)";
        const string SINGLE_UNICODE_PATTERN = @"(\\u([0-9a-fA-F]{3,4}))";

        // Any exception leaves source as it was at that point. Null input stays null. A bad decimal
        // code point, or a decimal number too large for Int32, returns the trimmed text with nothing
        // decoded, because target is dropped.
        try
        {
            shift = 0;
            // Trimmed before target is built, so match positions in source are also positions in
            // target.
            source = source.Trim();
            int inum;
            StringBuilder target = new StringBuilder(source);
            re = new Regex(SINGLE_UNICODE_PATTERN);
            MatchCollection mcodes = re.Matches(source);
            // Replace single unicode chars firstly (because them can encode regular "&#ddddd;" chars, for example \u00e1)
            foreach (Match match in mcodes)
            {                
                // Three or four hex digits give at most 0xFFFF, one UTF-16 unit, so the two halves of
                // a surrogate pair such as \ud83d\ude00 join into one character.
                inum = System.Convert.ToInt32(match.Groups[2].Value, 16);
                target.Remove(match.Groups[1].Index - shift, match.Groups[1].Length);
                target.Insert(match.Groups[1].Index - shift, (char)inum);
                shift = shift + match.Groups[1].Length - 1;
            }

            // Replace decimal characters
            shift = 0;
            re = new Regex(DECIMAL_PATTERN);
            mcodes = re.Matches(source);
            foreach (Match match in mcodes)
            {
                inum = System.Convert.ToInt32(match.Groups[2].Value);
                // Replace swaps every occurrence of the text in target, so no position tracking is
                // needed. A repeated entity is already gone when its second match comes.
                target.Replace(match.Groups[1].Value, Char.ConvertFromUtf32(inum));
            }
            source = target.ToString();
        }
        catch { }
        return source;
    }

    /// <summary>
    /// Each char above 127 becomes "%" plus its UTF-16 code in uppercase hex with no padding: "é"
    /// (233) gives "%E9" and "€" (8364) gives "%20AC". ASCII characters, "%" included, are copied
    /// as they are. Null text throws.
    /// </summary>
    public static string EncodeToUtf8(this string text)
    {
        string encodedText = string.Empty;
        foreach (char character in text)
        {
            if (character > 127) // caractères spéciaux
                encodedText += string.Format("%{0}", ((int)character).ToString("X"));
            else
                encodedText += character;
        }
        return encodedText;
    }
}

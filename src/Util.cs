// Util is reached as Twitchy.Util, and as Util (with its extension methods) from every file, with or without
// "using Twitchy;".
global using Util = Twitchy.Util;
global using static Twitchy.Util;
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO.Compression;

namespace Twitchy
{
/// <summary>Small conversions the whole game uses: enum names, parsing, colours, vectors, zip unpacking.</summary>
public static class Util
{
	public static string GetName(this Enum value)
	{
		return Enum.GetName(value.GetType(), value);
	}

	/// <summary>Parses an enum name (or number); a string that names no member gives a value that is not defined
	/// (-1), which the callers test with Enum.IsDefined.</summary>
	public static T ParseTo<T>(this string value, bool ignoreCase = false) where T : struct
	{
		T result;
		if (value != null && Enum.TryParse<T>(value.Trim(), ignoreCase, out result)) return result;
		return (T)Enum.ToObject(typeof(T), -1);
	}

	public static bool IsNullOrEmpty(string value)
	{
		return string.IsNullOrEmpty(value);
	}

	public static bool IsType<T>(this object obj)
	{
		return obj is T;
	}

	/// <summary>Bit `index` of a flag set.</summary>
	public static bool GetBool(int flags, int index)
	{
		return ((flags >> index) & 1) == 1;
	}

	/// <summary>A colour packed as 0xRRGGBB.</summary>
	public static Color IntToColor(int rgb)
	{
		return new Color(((rgb >> 16) & 0xFF) / 255f, ((rgb >> 8) & 0xFF) / 255f, (rgb & 0xFF) / 255f, 1f);
	}

	public static int ColorToInt(Color color)
	{
		Color32 c = color;
		return (c.r << 16) | (c.g << 8) | c.b;
	}

	public static float[] StringToFloatArray(string value, char separator)
	{
		string[] parts = value.Split(separator);
		float[] result = new float[parts.Length];
		for (int i = 0; i < parts.Length; i++) result[i] = float.Parse(parts[i].Trim(), System.Globalization.CultureInfo.InvariantCulture);
		return result;
	}

	public static Vector3 StringToVector3(string value, char separator)
	{
		float[] f = StringToFloatArray(value, separator);
		return new Vector3(f.Length > 0 ? f[0] : 0f, f.Length > 1 ? f[1] : 0f, f.Length > 2 ? f[2] : 0f);
	}

	public static void Swap<T>(IList<T> list, int a, int b)
	{
		T tmp = list[a];
		list[a] = list[b];
		list[b] = tmp;
	}

	/// <summary>Unpacks a zip file into a folder, replacing files already there.</summary>
	public static void UnpackFiles(string zipPath, string folder)
	{
		ZipFile.ExtractToDirectory(zipPath, folder, true);
	}

	public static void SetLayerRecursively(this GameObject go, int layer)
	{
		go.layer = layer;
		foreach (Transform child in go.transform) child.gameObject.SetLayerRecursively(layer);
	}
}
}

using UnityEngine;
using System;
using System.Globalization;

public static class StringExtensions{

	public static string UnescapeXML(this string s)
	{
		if (string.IsNullOrEmpty(s))
		{
			return s;
		}
		
		string retval = s;
		retval = retval.Replace("&apos;", "'");
		retval = retval.Replace("&quot;", "\"");
		retval = retval.Replace("&gt;", ">");
		retval = retval.Replace("&lt;", "<");
		// &amp; is replaced last so that an escaped entity such as &amp;lt; becomes &lt; and not
		// <.
		retval = retval.Replace("&amp;", "&");
		return retval; 
	}

	/// <summary>
	/// True for whole and decimal numbers; the decimal separator may be "," or ".".
	/// </summary>
	public static bool isNumeric(this string s)
	{
		decimal d;
		return !string.IsNullOrEmpty(s) && decimal.TryParse(s.Replace(",", "."), NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out d);
	}

	public static float ToFloat(this string s)
	{
		return float.Parse(s.Replace(",", "."), NumberStyles.Float, CultureInfo.InvariantCulture);
	}

	public static int ToInt(this string s)
	{
		return int.Parse(s, NumberStyles.Integer, CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// Facebook ids are all digits.
	/// </summary>
	public static bool IsFbId(this string s)
	{
		if (string.IsNullOrEmpty(s))
			return false;
		foreach (char c in s)
		{
			if (c < '0' || c > '9')
				return false;
		}
		return true;
	}

	/// <summary>
	/// Game Center player ids start with "G:".
	/// </summary>
	public static bool IsGCId(this string s)
	{
		return s != null && s.StartsWith("G:");
	}

	/// <summary>
	/// Cuts s to at most maxLength characters, ending with ellipsis when it was cut.
	/// </summary>
	public static string Clamp(this string s, int maxLength, string ellipsis)
	{
		if (s == null || s.Length <= maxLength)
			return s;
		return s.Substring(0, Math.Max(0, maxLength - ellipsis.Length)) + ellipsis;
	}
}

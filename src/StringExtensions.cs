using UnityEngine;
using System;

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
}

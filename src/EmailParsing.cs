/*
 * Static text helpers that find mail addresses and URLs by regex and split addresses into parts,
 * plus thin wrappers for URL escaping and downloading a page as a string.
 */
using System;
using System.Collections;
using System.Net;
using System.Text.RegularExpressions;

public sealed class EmailParsing
{
	/// <summary>
	/// True for AND, OR or NOT in any case with whitespace on both sides: "cats and dogs" matches,
	/// "android" does not.
	/// </summary>
	static Regex check_keyword = new Regex(@"\s+(AND|OR|NOT)\s+", RegexOptions.Compiled | RegexOptions.IgnoreCase);
	static public Regex EmailRegex = new Regex(@"(\w+([\+\.-]?)\w*)@\w+((([\-\.]?)\w+)*)\.(\w+)", RegexOptions.Compiled | RegexOptions.IgnoreCase);
	static public Regex MatchRegex = new Regex(@"[a-zA-Z]+://([a-zA-Z0-9\-\.]+)\.(\w+)[a-zA-Z0-9\-\.\&\=\?\%\(\)/\;\:]+", RegexOptions.Compiled | RegexOptions.IgnoreCase);


	public static string Echo(string strSearch)
	{
		return strSearch; // do nothing here
	}

	public static ArrayList FindEmails(string str)
	{
		ArrayList retList = new ArrayList();

		for (Match m = EmailParsing.EmailRegex.Match(str); m.Success; m = m.NextMatch())
		{
			retList.Add(m.Groups[0].Captures[0].Value);
		}

		return retList;
	}

	public static ArrayList FindMatches(string str)
	{
		ArrayList retList = new ArrayList();

		for (Match m = EmailParsing.MatchRegex.Match(str); m.Success; m = m.NextMatch())
		{
			retList.Add(m.Groups[0].Captures[0].Value);
		}

		return retList;
	}

	public static String ExtractAddress(String str)
	{
		String[] parts = str.Split(new char[] { '<', '>' });

		if (parts.Length > 1)
			return parts[1];


		ArrayList arr = EmailParsing.FindEmails(str);
		if (arr.Count > 0)
			return arr[0].ToString();


		return String.Empty;
	}

	public static String GetAddressTail(String str)
	{
		String[] parts = str.Split(new char[] { '@', '>' });

		if (parts.Length > 1)
			return parts[1];

		return String.Empty;
	}

	public static String GetLocalPart(String str)
	{
		String[] parts = str.Split(new char[] { '@' });

		if (parts.Length > 1)
			return parts[0];

		return String.Empty;
	}

	public static String GetSecondDotSegment(String str)
	{
		String[] parts = str.Split(new char[] { '.' });

		if (parts.Length > 1)
			return parts[1];

		return String.Empty;
	}



	public static MatchCollection Matches(string str)
	{
		return EmailParsing.EmailRegex.Matches(str);
	}

	public static string UrlEncode(string str)
	{
		return Uri.EscapeDataString(str);
	}

	public static string DownloadString(string url)
	{
		using (WebClient client = new WebClient())
		{
			return client.DownloadString(url);
		}
	}

	public static bool HasKeyword(String strInput)
	{
		return check_keyword.Match(strInput).Success;
	}

	/// <summary>
	/// Falls back to the input itself when it holds no address, so false is returned only for empty
	/// input.
	/// </summary>
	public static bool TryGetFirstAddress(string url, out string dstSrc)
	{
		dstSrc = string.Empty;

		ArrayList arr = EmailParsing.FindEmails(url);
		if (arr.Count > 0)
		{
			dstSrc = arr[0].ToString();
			return true;
		}

		string src = Echo(url);
		if (src != null && src.Length != 0)
		{
			dstSrc = src;
			return true;
		}

		return false;
	}

}

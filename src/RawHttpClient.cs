/*
 * Performs a bare HTTP/1.1 exchange over a raw TCP socket and parses only the response headers.
 * Callers run Connect, optionally SetTimeout, then SendRequest and ReadResponse, and finally
 * Disconnect. The public fields carry the parsed results, and RequestUri switches to the Location
 * target after a 301 or 302.
 */
using System;
using System.Text.RegularExpressions;
using System.Net.Sockets;
using System.Net;
using System.Text;

public sealed class RawHttpClient
{
	public Uri RequestUri;
	public String ContentType;
	public int ContentLength;
	public WebHeaderCollection Headers;
	public String RawResponse;
	public Socket Connection;
	public bool IsChunked;

	public RawHttpClient()
	{ }

	public void Connect(RequestInfo eParsedUrl)
	{
		this.RequestUri = eParsedUrl.Uri;
		this.Connection = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

		// Only the first address Dns.Resolve returns is tried.
		IPEndPoint ep = new IPEndPoint(Dns.Resolve(RequestUri.Host).AddressList[0], RequestUri.Port);

		this.Connection.Connect(ep);
	}

	public void SendRequest(RequestInfo eParsedUrl)
	{
		this.RequestUri = eParsedUrl.Uri;

		eParsedUrl.Buffer =
			eParsedUrl.Method + " " + RequestUri.PathAndQuery + " HTTP/1.1\r\nHost: " + eParsedUrl.Host + "\r\n\r\n";

		this.Connection.Send(Encoding.ASCII.GetBytes(eParsedUrl.Buffer));
	}

	public void SetTimeout(int iSecs)
	{
		// Takes seconds: 5 becomes 5000 ms for both send and receive.
		this.Connection.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.SendTimeout, (iSecs * 1000));
		this.Connection.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveTimeout, (iSecs * 1000));
	}

	public void ReadResponse()
	{
		RawResponse = String.Empty;
		Headers = new WebHeaderCollection();

		Byte[] b = new Byte[10];

		// Reads one byte at a time and stops right after the blank line that ends the headers, so
		// any body stays unread on the socket.
		while (this.Connection.Receive(b, 0x00, 0x01, SocketFlags.None) > 0)
		{
			RawResponse += Encoding.ASCII.GetString(b, 0, 0x01);

			if (b[0x00] == (Byte)0x0A && RawResponse.EndsWith("\r\n\r\n"))
			{
				break;
			}
		}

		Regex pattern = new Regex("(.+?: .+?\r\n|.+?\r\n)");

		MatchCollection mc = pattern.Matches(RawResponse);

		for (int i = 0x01; i < mc.Count; i++)
		{
			string[] words = mc[i].Value.Split(new char[] { ':' }, 0x02);

			if (words.Length > 0x01)
			{
				Headers[words[0x00].Trim()] = words[0x01].Trim();
			}
		}

		if (mc.Count > 0x00)
		{
			// Check response, if 301 or 302 then parse the redirect url.
			if (mc[0x00].Value.IndexOf("301") != -1 || mc[0x00].Value.IndexOf("302") != -1)
			{
				if (Headers["Location"] != null)
				{
					// the Location header normally holds an absolute url,
					// otherwise it is resolved against the current uri
					try
					{
						this.RequestUri = new Uri(Headers["Location"]);
					}
					catch
					{
						this.RequestUri = new Uri(this.RequestUri, Headers["Location"]);
					}
				}
			}
		}

		this.ContentType = Headers["Content-Type"];

		if (Headers["Content-Length"] != null)
		{
			// Int32.Parse throws on a non-numeric value; ContentLength keeps its earlier value
			// when the header is absent.
			this.ContentLength = Int32.Parse(Headers["Content-Length"]);
		}

		this.IsChunked = Headers["Transfer-Encoding"] != null && Headers["Transfer-Encoding"].ToLower() == "chunked";

	}

	public void Disconnect()
	{
		this.Connection.Close();
	}
}

public sealed class RequestInfo
{
	public Uri Uri;
	public String Method = "GET";
	public String Host;
	public String Buffer;

	/// <summary>
	/// Host takes the URI authority, which includes the port only when it is not the scheme's
	/// default.
	/// </summary>
	public RequestInfo(Uri uri)
	{
		Uri = uri;
		Host = uri.Authority;
	}
}

/*
 * A mail client (POP3, RFC 1939) over TCP or SSL, and the parsing of a message's header into the
 * sender that AccountScanner reports. The constructor connects, logs in and lists the messages;
 * ConnectResult keeps the server's last answer to that, and its status is null when no server
 * answered at all.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net.Security;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;

public sealed class MailSession
{
	public enum FetchStatus { OK, OK_MAILBOX_LOCKED, ERR }

	public sealed class Reply
	{
		public string status;
		public string text;
	}

	public Reply ConnectResult = new Reply();
	public List<MailItem> Messages = new List<MailItem>();

	private TcpClient client;
	private StreamReader reader;
	private StreamWriter writer;
	private bool connected;

	public MailSession(string user, string password, string host, int port, bool useSSL)
	{
		try
		{
			client = new TcpClient(host, port);
			client.ReceiveTimeout = 30000;
			Stream stream = client.GetStream();
			if (useSSL)
			{
				SslStream ssl = new SslStream(stream);
				ssl.AuthenticateAsClient(host);
				stream = ssl;
			}
			reader = new StreamReader(stream, Encoding.GetEncoding("ISO-8859-1"));
			writer = new StreamWriter(stream, Encoding.ASCII);
			writer.NewLine = "\r\n";
			writer.AutoFlush = true;

			ConnectResult = Read();
			if (ConnectResult.status == "+OK")
				ConnectResult = Command("USER " + user);
			if (ConnectResult.status == "+OK")
				ConnectResult = Command("PASS " + password);
			if (ConnectResult.status == "+OK" && Command("LIST").status == "+OK")
			{
				// each line: index size
				foreach (string line in ReadLines())
					Messages.Add(new MailItem(int.Parse(line.Split(' ')[0])));
				connected = true;
			}
		}
		catch (Exception)
		{
		}
	}

	public bool IsConnected()
	{
		return connected;
	}

	/// <summary>Reads message index into text: its header alone (TOP) when headersOnly, else the whole message.</summary>
	public FetchStatus Retrieve(int index, out string text, bool headersOnly)
	{
		text = string.Empty;
		if (Command(headersOnly ? "TOP " + index + " 0" : "RETR " + index).status != "+OK")
			return FetchStatus.ERR;
		text = string.Join("\r\n", ReadLines());
		return FetchStatus.OK;
	}

	public FetchStatus Delete(int index)
	{
		return Command("DELE " + index).status == "+OK" ? FetchStatus.OK : FetchStatus.ERR;
	}

	/// <summary>Ends the session; the server removes the deleted messages only now.</summary>
	public void Disconnect()
	{
		try
		{
			if (connected)
				Command("QUIT");
		}
		finally
		{
			connected = false;
			client.Close();
		}
	}

	private Reply Command(string command)
	{
		writer.WriteLine(command);
		return Read();
	}

	private Reply Read()
	{
		string line = reader.ReadLine();
		Reply reply = new Reply();
		reply.status = line.Split(' ')[0];
		reply.text = line;
		return reply;
	}

	private List<string> ReadLines()
	{
		List<string> lines = new List<string>();
		for (string line = reader.ReadLine(); line != "."; line = reader.ReadLine())
			lines.Add(line.StartsWith("..") ? line.Substring(1) : line);
		return lines;
	}
}

public sealed class MailItem
{
	public int Index;

	public MailItem(int index)
	{
		Index = index;
	}
}

public sealed class HeaderParser
{
	/// <summary>The header fields of a message, folded lines joined; names are matched without regard to case.</summary>
	public static NameValueCollection Parse(string text)
	{
		NameValueCollection fields = new NameValueCollection();
		string header = Regex.Split(text, @"\r?\n\r?\n")[0];
		foreach (string line in Regex.Replace(header, @"\r?\n[ \t]+", " ").Split('\n'))
		{
			int colon = line.IndexOf(':');
			if (colon > 0)
				fields.Add(line.Substring(0, colon).Trim(), line.Substring(colon + 1).Trim());
		}
		return fields;
	}
}

public sealed class ExtractionResult
{
	public string uid;
	public string fromaccount;
	public string fromemail;
	public string fromname;
}

public sealed class ParsedMessage
{
	public ExtractionResult Data = new ExtractionResult();

	/// <summary>Takes the uid from Message-ID and the sender from From: "Name &lt;address&gt;" or a bare address.</summary>
	public void SetEmailData(NameValueCollection fields)
	{
		string from = fields["From"] ?? string.Empty;
		int bracket = from.IndexOf('<');
		Data.uid = fields["Message-ID"];
		Data.fromemail = EmailParsing.ExtractAddress(from);
		Data.fromname = bracket > 0 ? from.Substring(0, bracket).Trim().Trim('"') : string.Empty;
	}
}

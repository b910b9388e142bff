/*
 * A news client (NNTP, RFC 3977) over TCP. list() reports every group the server carries, and
 * data() reads the From header of every article in the current group from the server's overview
 * (XHDR), raising one ArticleHeader each.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;

public delegate void ProgressHandler(object sender, EmailExtractor.ArticleHeader e);
public delegate void ParsedArgsEventHandler(string newsServer, string newsGroupName);

public sealed class ScanSession
{
	private string newsServer;
	private int port;
	private string newsGroup;
	private TcpClient client;
	private StreamReader reader;
	private StreamWriter writer;
	private ProgressHandler headerReceived;
	private ParsedArgsEventHandler groupReceived;

	public void addHeaderReceivedHandler(ProgressHandler handler)
	{
		headerReceived += handler;
	}

	public void addParsedArgsEventHandlers(ParsedArgsEventHandler handler)
	{
		groupReceived += handler;
	}

	public void removeParsedArgsEventHandlers(ParsedArgsEventHandler handler)
	{
		groupReceived -= handler;
	}

	public void initialize(string newsServer, int port)
	{
		this.newsServer = newsServer;
		this.port = port;
	}

	/// <summary>Opens the connection and switches to reader mode; false when the server can't be reached or refuses.</summary>
	public bool connect()
	{
		try
		{
			client = new TcpClient(newsServer, port);
			client.ReceiveTimeout = 30000;
			reader = new StreamReader(client.GetStream(), Encoding.GetEncoding("ISO-8859-1"));
			writer = new StreamWriter(client.GetStream(), Encoding.ASCII);
			writer.NewLine = "\r\n";
			writer.AutoFlush = true;
			return reader.ReadLine().StartsWith("20") && Command("MODE READER").StartsWith("20");
		}
		catch (Exception)
		{
			return false;
		}
	}

	public void setNewsGroup(string newsGroup)
	{
		this.newsGroup = newsGroup;
	}

	public void data()
	{
		// 211 count first last name
		string[] reply = Command("GROUP " + newsGroup).Split(' ');
		if (reply[0] != "211" || reply[1] == "0")
			return;
		if (!Command("XHDR From " + reply[2] + "-" + reply[3]).StartsWith("221"))
			return;
		foreach (string line in ReadLines())
		{
			EmailExtractor.ArticleHeader header = new EmailExtractor.ArticleHeader();
			header.From = line.Substring(line.IndexOf(' ') + 1);
			header.NewsServer = newsServer;
			header.NewsGroup = newsGroup;
			if (headerReceived != null)
				headerReceived(this, header);
		}
	}

	public void list()
	{
		if (!Command("LIST").StartsWith("215"))
			return;
		foreach (string line in ReadLines())
		{
			// The handler may detach itself on any group, so it is read again each time.
			ParsedArgsEventHandler handler = groupReceived;
			if (handler != null)
				handler(newsServer, line.Split(' ')[0]);
		}
	}

	public void bye()
	{
		try
		{
			Command("QUIT");
		}
		finally
		{
			client.Close();
		}
	}

	private string Command(string command)
	{
		writer.WriteLine(command);
		return reader.ReadLine();
	}

	// A multi-line reply ends with a lone dot; a leading dot of a line is doubled.
	private List<string> ReadLines()
	{
		List<string> lines = new List<string>();
		for (string line = reader.ReadLine(); line != "."; line = reader.ReadLine())
			lines.Add(line.StartsWith("..") ? line.Substring(1) : line);
		return lines;
	}
}

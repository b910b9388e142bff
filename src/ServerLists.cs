/*
 * The lists behind the main window: news servers with their groups, the rows the grids show, and
 * ResultStore, which hands the same bindable lists to every caller.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;

namespace EmailExtractor
{
	public sealed class NNTPServers : List<NntpServerInfo>
	{
		/// <summary>
		/// Needs one active server that itself has an active group; an active group under an
		/// inactive server doesn't count.
		/// </summary>
		public bool IsAtLeastOneServerAndOneGroupChecked()
		{
			return Exists(server => server.active && server.Groups.Exists(group => group.active));
		}

		// Servers are keyed by their host name; the first one with that name goes.
		public void Remove(string newsServer)
		{
			int index = FindIndex(server => server.NewsServer == newsServer);
			// A name not found leaves the list as it is; names are compared exactly, with case.
			if (index != -1)
				RemoveAt(index);
		}
	}

	public sealed class NewsGroups : List<GroupEntry>
	{
		public void Remove(string newsGroup)
		{
			int index = FindIndex(group => group.NewsGroup == newsGroup);
			if (index != -1)
				RemoveAt(index);
		}
	}

	/// <summary>A row of the server or group grid; Tag holds the NntpServerInfo or GroupEntry.</summary>
	public sealed class NntpEntry
	{
		/// <summary>
		/// The grids bind these properties by name (Active, NewsServer, Port, NewsGroup), so a
		/// renamed property no longer fills its column.
		/// </summary>
		public bool Active { get; set; }
		public object Tag { get; set; }
		public string NewsServer { get; set; }
		public int Port { get; set; }
		public string NewsGroup { get; set; }
	}

	public sealed class EmailEntry
	{
		public int Number { get; set; }
		public string Email { get; set; }
		public string Name { get; set; }
		public string Account { get; set; }
		public string File { get; set; }
	}

	public sealed class ArticleHeader
	{
		/// <summary>
		/// The raw From value, with the article number cut off the XHDR line.
		/// </summary>
		public string From;
		public string NewsServer;
		public string NewsGroup;
	}
}

public sealed class NntpServerInfo
{
	public string NewsServer;
	public int Port;
	/// <summary>
	/// Public fields are what XmlSerializer writes into the settings file, so their names are the
	/// XML element names.
	/// </summary>
	public bool active;
	public EmailExtractor.NewsGroups Groups = new EmailExtractor.NewsGroups();

	/// <summary>
	/// XmlSerializer needs this parameterless constructor to rebuild servers when the settings are
	/// read.
	/// </summary>
	public NntpServerInfo()
	{ }

	public NntpServerInfo(string host, int port)
	{
		NewsServer = host;
		Port = port;
	}
}

public sealed class GroupEntry
{
	public string NewsGroup;
	public bool active;

	public GroupEntry()
	{ }

	public GroupEntry(string name)
	{
		NewsGroup = name;
	}
}

/// <summary>
/// As a BindingList it reports adds, removals and resets, so grids bound to it redraw on their own.
/// </summary>
public sealed class GroupList<T> : BindingList<T>
{
}

public sealed class ResultStore
{
	/// <summary>
	/// These lists live for the whole run and each accessor returns the same instance, so every
	/// binding shares the data.
	/// </summary>
	private static GroupList<EmailExtractor.NntpEntry> servers = new GroupList<EmailExtractor.NntpEntry>();
	private static GroupList<EmailExtractor.NntpEntry> groups = new GroupList<EmailExtractor.NntpEntry>();
	private static GroupList<EmailExtractor.EmailEntry> nntpEmails = new GroupList<EmailExtractor.EmailEntry>();
	private static GroupList<EmailExtractor.EmailEntry> accountEmails = new GroupList<EmailExtractor.EmailEntry>();
	private static GroupList<EmailExtractor.EmailEntry> extractedEmails = new GroupList<EmailExtractor.EmailEntry>();
	private static GroupList<EmailExtractor.EmailEntry> filteredEmails = new GroupList<EmailExtractor.EmailEntry>();

	public static GroupList<EmailExtractor.NntpEntry> Servers() { return servers; }
	public static GroupList<EmailExtractor.NntpEntry> Groups() { return groups; }
	/// <summary>
	/// Replaces the list; a binding that already holds the old list keeps showing it until its
	/// DataSource is set again.
	/// </summary>
	public static void SetGroups(GroupList<EmailExtractor.NntpEntry> list) { groups = list; }
	public static GroupList<EmailExtractor.EmailEntry> NntpEmails() { return nntpEmails; }
	public static GroupList<EmailExtractor.EmailEntry> AccountEmails() { return accountEmails; }
	public static GroupList<EmailExtractor.EmailEntry> ExtractedEmails() { return extractedEmails; }
	public static GroupList<EmailExtractor.EmailEntry> FilteredEmails() { return filteredEmails; }
}

/// <summary>Reads servers.txt beside the program: one "host:port" line a server.</summary>
public sealed class ServerLoader
{
	public EmailExtractor.NNTPServers Servers = new EmailExtractor.NNTPServers();

	public static ServerLoader Load()
	{
		ServerLoader loader = new ServerLoader();
		// The file is read from the program's folder, not the settings folder; blank lines are
		// skipped.
		foreach (string line in File.ReadAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "servers.txt")))
		{
			if (line.Trim().Length == 0)
				continue;
			// "news:119" gives host "news" and port 119; int.Parse accepts spaces around the port.
			string[] parts = line.Split(':');
			// New servers start inactive and with no groups.
			loader.Servers.Add(new NntpServerInfo(parts[0].Trim(), int.Parse(parts[1])));
		}
		return loader;
	}
}

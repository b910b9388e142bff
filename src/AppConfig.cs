/*
 * The settings file: news servers with their groups, excluded domains and mail accounts, kept in
 * one XML file in the user's application data folder and read once at start.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

public sealed class AppConfig
{
	/// <summary>
	/// Must stay above AppContext: static initializers run in text order, and Load, called by
	/// AppContext's initializer, would find this serializer still null if the two were swapped.
	/// </summary>
	private static readonly XmlSerializer serializer = new XmlSerializer(typeof(AppConfig));

	public static AppConfig AppContext = Load();

	public EmailExtractor.NNTPServers NNTPServers = new EmailExtractor.NNTPServers();
	public ExcludedDomains ExcludedDomains = new ExcludedDomains();
	public Accounts mAccounts = new Accounts();
	public string LicenseUser;
	public string LicenseKey;

	public static string FileName
	{
		get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "EmailExtractor", "settings.xml"); }
	}

	public static AppConfig Load()
	{
		if (!File.Exists(FileName))
			return new AppConfig();
		using (Stream stream = File.OpenRead(FileName))
			return (AppConfig)serializer.Deserialize(stream);
	}

	public static void Save()
	{
		// The folder may not exist before the first save; File.Create would fail without it, and
		// CreateDirectory does nothing when the folder already exists.
		Directory.CreateDirectory(Path.GetDirectoryName(FileName));
		using (Stream stream = File.Create(FileName))
			serializer.Serialize(stream, AppContext);
	}
}

public sealed class ExcludedDomains : List<string>
{
	public bool IsExcluded(string email)
	{
		string domain = email.Substring(email.IndexOf('@') + 1);
		// Stored entries are trimmed here, so " mail.test " still matches "MAIL.test".
		return Exists(excluded => string.Equals(excluded.Trim(), domain, StringComparison.OrdinalIgnoreCase));
	}
}

public sealed class Account
{
	public string Host;
	public int Port = 110;
	public string User;
	public string Password;
	public bool UseSSL;
	public bool LeaveMessagesOnServer = true;
	public bool Checked = true;
}

public sealed class Accounts : List<Account>
{
	public Account Find(string serverName, string userName)
	{
		// Both parts must match exactly and with case; the first such account is returned, or null
		// when none matches.
		return Find(account => account.Host == serverName && account.User == userName);
	}
}

/// <summary>A row of the accounts grid.</summary>
public sealed class AccountEntry
{
	public bool Active { get; set; }
	public string ServerName { get; set; }
	public string UserName { get; set; }
}

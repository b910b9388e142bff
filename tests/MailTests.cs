/*
 * Runs the crawl over mail accounts against a local mail server whose maildirs the tests write
 * straight to disk. Each test fills mailboxes, adds accounts to AppConfig.AppContext, then calls
 * Crawl, which opens the main window, clicks crawlButton and flattens ResultStore's account
 * results into sorted "email name account" lines. Left counts the files still on disk, so the
 * tests can see whether messages were kept or deleted.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

/// <summary>Against the local Dovecot that tests/run.sh starts, whose mailboxes are filled here.</summary>
public sealed class MailTests : UiTest
{
	private const string Mail = "/tmp/email-extractor-servers/mail/";

	/// <summary>
	/// Both cur and new are emptied first so messages from earlier tests are gone. Each header
	/// block becomes one message under a random file name, so identical header blocks stay separate
	/// messages.
	/// </summary>
	private static void Mailbox(string user, params string[] headers)
	{
		foreach (string file in Directory.GetFiles(Mail + user + "/Maildir/cur").Concat(Directory.GetFiles(Mail + user + "/Maildir/new")))
			File.Delete(file);
		foreach (string header in headers)
			File.WriteAllText(Mail + user + "/Maildir/new/" + Guid.NewGuid().ToString("N"), header + "\nSubject: s\n\nbody\n");
	}

	/// <summary>
	/// Both folders are counted because reading a message may move it from new to cur, and a moved
	/// message still counts as left.
	/// </summary>
	private static int Left(string user)
	{
		return Directory.GetFiles(Mail + user + "/Maildir/cur").Length + Directory.GetFiles(Mail + user + "/Maildir/new").Length;
	}

	private static void AddAccount(string user, string password, bool leave, bool check)
	{
		Account account = new Account();
		account.Host = "localhost";
		account.Port = 1110;
		account.User = user;
		account.Password = password;
		account.LeaveMessagesOnServer = leave;
		account.Checked = check;
		AppConfig.AppContext.mAccounts.Add(account);
	}

	private string[] Crawl()
	{
		Open();
		Click("crawlButton");
		// Sorting makes the comparison independent of fetch order. An empty name leaves two spaces
		// between address and account, as in the second expected line below.
		return ResultStore.AccountEmails().Select(entry => entry.Email + " " + entry.Name + " " + entry.Account).OrderBy(line => line).ToArray();
	}

	[Fact]
	public void CrawlListsTheTickedAccountsSendersOnceAndLeavesTheMessages()
	{
		// The third message repeats the first one's Message-ID and sender, and the expected result
		// lists that sender only once.
		Mailbox("alice", "Message-ID: <1@t>\nFrom: Carol <carol@example.org>", "Message-ID: <2@t>\nFrom: dave@sample.net", "Message-ID: <1@t>\nFrom: Carol <carol@example.org>");
		Mailbox("bob", "Message-ID: <3@t>\nFrom: erin@example.org");
		AddAccount("alice", "secret", true, true);
		// The second account is not ticked, so its sender is missing from the result and its one
		// message stays, even though it is not set to leave messages.
		AddAccount("bob", "secret", false, false);
		Assert.Equal(new[] { "carol@example.org Carol alice", "dave@sample.net  alice" }, Crawl());
		Assert.Equal(3, Left("alice"));
		Assert.Equal(1, Left("bob"));
		Assert.StartsWith("Finished for: alice", Get<Label>("logStatusLabel1").Text);
	}

	[Fact]
	public void MessagesNotLeftOnTheServerAreDeleted()
	{
		Mailbox("bob", "Message-ID: <4@t>\nFrom: erin@example.org", "Message-ID: <5@t>\nFrom: frank@example.org");
		AddAccount("bob", "secret", false, true);
		Assert.Equal(2, Crawl().Length);
		Assert.Equal(0, Left("bob"));
	}

	[Fact]
	public void AWrongPasswordEndsInTheAuthenticationFailureStatus()
	{
		Mailbox("alice", "Message-ID: <6@t>\nFrom: Carol <carol@example.org>");
		AddAccount("alice", "wrong", true, true);
		Assert.Empty(Crawl());
		Assert.Equal("Authentication Failure: Invalid UserName and/or Password.", Get<Label>("logStatusLabel1").Text);
	}

	[Fact]
	public void TheSenderIsReadWithAndWithoutADisplayName()
	{
		ParsedMessage named = new ParsedMessage();
		// The From header is folded onto a continuation line, and a second From follows the blank
		// line in the body. The expected values show the quoted name without its quotes and the
		// address from the header block.
		named.SetEmailData(HeaderParser.Parse("Message-ID: <7@t>\r\nFrom: \"Carol C\"\r\n <carol@example.org>\r\n\r\nFrom: x@example.net\r\n"));
		Assert.Equal("<7@t> carol@example.org Carol C", named.Data.uid + " " + named.Data.fromemail + " " + named.Data.fromname);
		ParsedMessage bare = new ParsedMessage();
		// The header name is in lower case and the address is followed by a comment in brackets:
		// the address is read and the name stays empty.
		bare.SetEmailData(HeaderParser.Parse("from: dave@sample.net (Dave)\nSubject: s"));
		Assert.Equal("dave@sample.net ", bare.Data.fromemail + " " + bare.Data.fromname);
	}
}

/*
 * Runs group retrieval and searches against a local news server that holds two test groups. The
 * servers and groups the tests add are already ticked, so a search can start at once. Search
 * clicks searchButton and then runs events until the button's text is "&Search" again, which is
 * how the tests wait for the background run to end. Found flattens ResultStore's collected
 * addresses into "number email source" lines.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Net.NetworkInformation;
using System.Windows.Forms;
using Xunit;

/// <summary>Against the local INN that tests/run.sh starts: test.alpha holds alice and bob, test.beta bob again.</summary>
public sealed class UsenetTests : UiTest
{
	/// <summary>
	/// Both the server and every group are marked active, since a search only uses ticked servers
	/// with ticked groups.
	/// </summary>
	private static NntpServerInfo AddServer(string host, int port, params string[] groups)
	{
		NntpServerInfo server = new NntpServerInfo(host, port);
		server.active = true;
		foreach (string name in groups)
		{
			GroupEntry group = new GroupEntry(name);
			group.active = true;
			server.Groups.Add(group);
		}
		AppConfig.AppContext.NNTPServers.Add(server);
		return server;
	}

	private void Search()
	{
		Click("searchButton");
		// Pump fails the test if the button text has not come back within 60 seconds.
		Pump(() => Get<Button>("searchButton").Text == "&Search");
	}

	private static string[] Found()
	{
		return ResultStore.NntpEmails().Select(entry => entry.Number + " " + entry.Email + " " + entry.Account).ToArray();
	}

	[Fact]
	public void RetrieveGroupsReplacesTheServersGroupsAndClosesTheSession()
	{
		NntpServerInfo server = AddServer("localhost", 119, "test.alpha");
		Open();
		Click("retrieveGroupsButton");
		// Retrieval replaces the server's own group list with every group the news server reports,
		// and the grid and count label show that same list.
		Assert.StartsWith("Group(s) are exist", Boxes.Single());
		string[] groups = ResultStore.Groups().Select(row => row.NewsGroup).ToArray();
		Assert.Contains("test.alpha", groups);
		Assert.Contains("test.beta", groups);
		Assert.Equal(groups, server.Groups.Select(group => group.NewsGroup));
		Assert.Equal(groups.Length.ToString(), Get<Label>("groupCountLabel").Text);
		// Waits until no established connection to port 119 remains, which shows that retrieval
		// closed its session; Pump fails after 60 seconds otherwise.
		Pump(() => !IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpConnections().Any(connection => connection.RemoteEndPoint.Port == 119 && connection.State == TcpState.Established));
	}

	[Fact]
	public void SearchCollectsEachSenderOnceWithItsSource()
	{
		AddServer("localhost", 119, "test.alpha", "test.beta");
		Open();
		Search();
		// The sender who appears again in test.beta is not added a second time, and each entry
		// keeps the group where it was found first.
		Assert.Equal(new[] { "1 alice@example.org localhost#test.alpha", "2 bob@sample.net localhost#test.alpha" }, Found());
		Assert.Equal("Ensure searching completed.", Boxes.Single());
	}

	[Fact]
	public void DomainsExcludedInTheSettingsAreSkipped()
	{
		AddServer("localhost", 119, "test.alpha");
		Open();
		OnDialog = dialog =>
		{
			TextBox box = Find<TextBox>(dialog);
			// If the dialog consumes Enter in the box, the text becomes a sentence that fails the
			// assertion below. Otherwise the domain is typed in and OK is clicked.
			Message enter = Message.Create(box.Handle, 0x100, (IntPtr)Keys.Enter, IntPtr.Zero); // WM_KEYDOWN, as the message loop hands it on
			box.Text = box.PreProcessMessage(ref enter) ? "Enter closed the dialog" : "sample.net";
			((Button)dialog.AcceptButton).PerformClick();
		};
		Click(Menu("&Settings..."));
		Assert.Equal("sample.net", AppConfig.Load().ExcludedDomains.Single());
		Search();
		Assert.Equal(new[] { "1 alice@example.org localhost#test.alpha" }, Found());
	}

	[Fact]
	public void StopEndsTheRunAndResetEmptiesTheList()
	{
		AddServer("localhost", 119, "test.alpha", "test.beta");
		Open();
		// Each added row clicks searchButton, which stops a running search, so the run ends after
		// the first address.
		ListChangedEventHandler stop = (sender, e) =>
		{
			if (e.ListChangedType == ListChangedType.ItemAdded)
				Click("searchButton");
		};
		ResultStore.NntpEmails().ListChanged += stop;
		try
		{
			Search();
		}
		finally
		{
			// Removed in finally so the handler never outlives this test, even when Search times
			// out.
			ResultStore.NntpEmails().ListChanged -= stop;
		}
		Assert.Equal(new[] { "1 alice@example.org localhost#test.alpha" }, Found());
		Assert.Equal("Server Test Stopped.", Boxes.Single());
		Click("resetButton");
		Assert.Empty(ResultStore.NntpEmails());
	}

	[Fact]
	public void SearchWithoutACheckedGroupIsRefused()
	{
		// The first server is ticked but its group is not; the second has a ticked group but is
		// itself unticked. Neither qualifies, so the search is refused and never starts.
		AddServer("localhost", 119).Groups.Add(new GroupEntry("test.alpha"));
		AddServer("localhost", 119, "test.alpha").active = false;
		Open();
		Click("searchButton");
		Assert.Equal(ResourceStrings.Get(-1138358388), Boxes.Single());
		Assert.Equal("&Search", Get<Button>("searchButton").Text);
	}

	[Fact]
	public void AServerThatRefusesTheConnectionIsSkipped()
	{
		// The first server's port refuses the connection; the run moves on to the next server and
		// still collects its address.
		AddServer("localhost", 1, "test.alpha");
		AddServer("localhost", 119, "test.beta");
		Open();
		Search();
		Assert.Equal(new[] { "1 bob@sample.net localhost#test.beta" }, Found());
	}
}

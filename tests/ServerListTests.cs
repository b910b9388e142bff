/*
 * Exercises the server and group grids of the main window. It covers adding through dialogs,
 * ticking rows with simulated mouse-downs, enabling and disabling from the context menus, select
 * and deselect all, deleting after a confirmation answer, loading the shipped server list and
 * settings kept across a restart. Most changes are checked both in the live AppConfig.AppContext
 * and, through AppConfig.Load, in what was written to the settings file. AddServer seeds the
 * settings before Open so the window shows them. Active and States turn tick flags and enabled
 * states into strings of x and -, so assertions stay short.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

public sealed class ServerListTests : UiTest
{
	/// <summary>
	/// Read again on each access, because each Open creates a new window and the grid fields belong
	/// to that window.
	/// </summary>
	private DataGridView Servers { get { return Get<DataGridView>("ServerGrid"); } }
	private DataGridView Groups { get { return Get<DataGridView>("GroupGrid"); } }

	private static NntpServerInfo AddServer(string host, params string[] groups)
	{
		NntpServerInfo server = new NntpServerInfo(host, 119);
		foreach (string name in groups)
			server.Groups.Add(new GroupEntry(name));
		AppConfig.AppContext.NNTPServers.Add(server);
		return server;
	}

	/// <summary>
	/// Takes either groups or servers, and any other item type fails the server cast. Example:
	/// three groups with only the first active give "x--".
	/// </summary>
	private static string Active(System.Collections.IEnumerable flags)
	{
		return string.Concat(flags.Cast<object>().Select(item => item is GroupEntry ? ((GroupEntry)item).active : ((NntpServerInfo)item).active).Select(on => on ? "x" : "-"));
	}

	private string States(params string[] buttons)
	{
		// One character per button, in the order the names are given: x when enabled, - when not.
		return string.Concat(buttons.Select(button => Get<Button>(button).Enabled ? "x" : "-"));
	}

	[Fact]
	public void AddServerRefusesAnEmptyHostAndSavesTheNewServer()
	{
		Open();
		OnDialog = dialog =>
		{
			// The first click comes while the host box is still empty and raises the one message
			// box. Only the second click, after the host is filled in, accepts the dialog and adds
			// the server.
			Button ok = (Button)dialog.AcceptButton;
			ok.PerformClick();
			Find<TextBox>(dialog).Text = "news.example";
			ok.PerformClick();
		};
		Click("addServerButton");
		Assert.Equal("Please enter the news server's host name.", Boxes.Single());
		// Only the host is typed, so the saved port 119 comes from the window itself.
		Assert.Equal("news.example:119", AppConfig.Load().NNTPServers.Select(server => server.NewsServer + ":" + server.Port).Single());
		Assert.Equal("news.example", Servers.Rows[0].Cells[1].Value);
	}

	[Fact]
	public void ServerRowsAreTickedEnabledSelectedAndDeleted()
	{
		NntpServerInfo first = AddServer("a.example");
		NntpServerInfo second = AddServer("b.example");
		Open();
		// Column 0 holds the tick box. The first mouse-down ticks the first server and the change
		// is already in the saved file; the second mouse-down unticks it again.
		MouseDown(Servers, 0, 0, MouseButtons.Left);
		Assert.Equal("x-", Active(AppConfig.Load().NNTPServers));
		MouseDown(Servers, 0, 0, MouseButtons.Left);
		Assert.Equal("--", Active(AppConfig.Load().NNTPServers));

		// A right-click sets up the context menu for that row: enable is offered only while the
		// row is unticked, and disable only while it is ticked.
		MouseDown(Servers, 1, 1, MouseButtons.Right);
		ToolStripMenuItem enable = Get<ToolStripMenuItem>("checkNntpMenuItem");
		ToolStripMenuItem disable = Get<ToolStripMenuItem>("uncheckNntpMenuItem");
		Assert.True(enable.Enabled && !disable.Enabled);
		Click(enable);
		// Checks both the server object and the grid cell, so the grid and the list stay in step.
		Assert.True(second.active && (bool)Servers.Rows[1].Cells[0].Value);
		MouseDown(Servers, 1, 1, MouseButtons.Right);
		Assert.True(!enable.Enabled && disable.Enabled);
		Click(disable);
		Assert.False(second.active);

		Click("selectAllServersButton");
		Assert.Equal("xx", Active(AppConfig.AppContext.NNTPServers));
		Click("deselectAllServersButton");
		Assert.Equal("--", Active(AppConfig.AppContext.NNTPServers));

		// A left click outside the tick column only selects the second row. Answering No to the
		// confirmation keeps both rows; Yes removes the selected one.
		MouseDown(Servers, 1, 0, MouseButtons.Left);
		Answer = DialogResult.No;
		Click("deleteServersButton");
		Assert.Equal(2, Servers.Rows.Count);
		Answer = DialogResult.Yes;
		Click("deleteServersButton");
		// Passes only when the saved file holds one server and the live list still holds the same
		// first object, not a copy.
		Assert.Same(first, AppConfig.Load().NNTPServers.Count == 1 ? AppConfig.AppContext.NNTPServers.Single() : null);

		MouseDown(Servers, 0, 1, MouseButtons.Right);
		// Items[2] is the third context menu entry; the assertions below show that it removes the
		// right-clicked server and updates the count label.
		Click(Get<ContextMenuStrip>("nntpContextMenu").Items[2]);
		Assert.Empty(AppConfig.AppContext.NNTPServers);
		Assert.Equal("0", Get<Label>("serverCountLabel").Text);
	}

	[Fact]
	public void GroupsOfTheSelectedServerAreAddedTickedSelectedAndDeleted()
	{
		NntpServerInfo server = AddServer("a.example", "g1", "g2");
		AddServer("b.example", "h1");
		Open();
		// Selecting a server through a cell other than the tick box fills the group grid with that
		// server's groups and sets groupCountLabel.
		MouseDown(Servers, 1, 1, MouseButtons.Left);
		Assert.Equal("h1 1", Groups.Rows[0].Cells[1].Value + " " + Get<Label>("groupCountLabel").Text);
		MouseDown(Servers, 0, 1, MouseButtons.Left);
		Assert.Equal("2", Get<Label>("groupCountLabel").Text);

		// The add-group dialog gets g3 and is accepted. The group is appended to the server
		// selected last, the first one, and saved at once.
		OnDialog = dialog =>
		{
			Find<TextBox>(dialog).Text = "g3";
			((Button)dialog.AcceptButton).PerformClick();
		};
		Click("addGroupButton");
		Assert.Equal("g1 g2 g3", string.Join(" ", AppConfig.Load().NNTPServers[0].Groups.Select(group => group.NewsGroup)));
		Assert.Equal(3, Groups.Rows.Count);

		MouseDown(Groups, 0, 0, MouseButtons.Left);
		Assert.Equal("x--", Active(server.Groups));
		MouseDown(Groups, 1, 0, MouseButtons.Right);
		Click(Get<ToolStripMenuItem>("checkGroupMenuItem"));
		Assert.Equal("xx-", Active(AppConfig.Load().NNTPServers[0].Groups));
		MouseDown(Groups, 1, 0, MouseButtons.Right);
		Click(Get<ToolStripMenuItem>("uncheckGroupMenuItem"));
		Assert.Equal("x--", Active(server.Groups));
		Click("selectAllGroupsButton");
		Assert.Equal("xxx", Active(server.Groups));
		Click("deselectAllGroupsButton");
		Assert.Equal("---", Active(server.Groups));

		// Nothing is ticked at this point, yet deleteGroupsButton removes the selected second row,
		// so deleting here follows the selection.
		MouseDown(Groups, 1, 0, MouseButtons.Left);
		Click("deleteGroupsButton");
		Assert.Equal("g1 g3", string.Join(" ", AppConfig.Load().NNTPServers[0].Groups.Select(group => group.NewsGroup)));
		// The first row is selected, and the third group context menu entry removes it, leaving g3
		// alone and the count at 1.
		MouseDown(Groups, 0, 1, MouseButtons.Left);
		Click(Get<ContextMenuStrip>("groupContextMenu").Items[2]);
		Assert.Equal("g3", server.Groups.Single().NewsGroup);
		Assert.Equal("1", Get<Label>("groupCountLabel").Text);
	}

	[Fact]
	public void LoadReplacesTheServersWithTheShippedListAndReportsAMissingOne()
	{
		AddServer("old.example");
		Open();
		string list = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "servers.txt");
		// servers.txt beside the test binaries is moved away for the first click and restored in
		// finally, so both the second click and later tests find it.
		File.Move(list, list + ".away");
		try
		{
			Click("loadServersButton");
		}
		finally
		{
			File.Move(list + ".away", list);
		}
		// With the file missing the window shows two boxes and the existing server is kept.
		Assert.Equal(ResourceStrings.Get(-1138358593), Boxes[0]);
		Assert.StartsWith(ResourceStrings.Get(-1138360014), Boxes[1]);
		Assert.Equal("old.example", AppConfig.AppContext.NNTPServers.Single().NewsServer);
		Click("loadServersButton");
		// With the file back, its list replaces the earlier server rather than adding to it.
		Assert.Equal("localhost:119", AppConfig.Load().NNTPServers.Select(server => server.NewsServer + ":" + server.Port).Single());
		Assert.Equal("localhost", Servers.Rows[0].Cells[1].Value);
	}

	[Fact]
	public void SettingsComeBackAtTheNextStartAndAccountTicksAreSaved()
	{
		AddServer("a.example", "g1");
		AppConfig.AppContext.ExcludedDomains.Add("spam.example");
		Account account = new Account();
		account.Host = "localhost";
		account.User = "alice";
		AppConfig.AppContext.mAccounts.Add(account);
		Open();
		Click("selectAllServersButton");
		// The window is closed and the settings are read again with AppConfig.Load, as at a new
		// start of the program.
		Form.Close();

		AppConfig.AppContext = AppConfig.Load();
		Assert.True(AppConfig.AppContext.ExcludedDomains.IsExcluded("x@spam.example"));
		Open();
		Assert.Equal("a.example g1 x", Servers.Rows[0].Cells[1].Value + " " + AppConfig.AppContext.NNTPServers[0].Groups[0].NewsGroup + " " + Active(AppConfig.AppContext.NNTPServers));
		// The second tab is selected and pending events are run before the account grid is read.
		Find<TabControl>(Form).SelectedIndex = 1;
		Application.DoEvents();
		DataGridView accounts = Get<DataGridView>("accountGrid");
		Assert.Equal("alice", accounts.Rows[0].Cells[2].Value);
		// A mouse-down on the tick cell turns the account off, both in the grid and in the saved
		// file.
		MouseDown(accounts, 0, 0, MouseButtons.Left);
		Assert.False(AppConfig.Load().mAccounts.Single().Checked);
		Assert.False((bool)accounts.Rows[0].Cells[0].Value);
	}

	[Fact]
	public void ButtonStatesFollowTheTickedRows()
	{
		AddServer("a.example", "g1", "g2");
		AddServer("b.example");
		Open();
		string[] serverButtons = { "selectAllServersButton", "deselectAllServersButton", "deleteServersButton" };
		string[] groupButtons = { "selectAllGroupsButton", "deselectAllGroupsButton", "deleteGroupsButton" };
		// Before any tick only select-all is enabled in each set of buttons. One ticked row
		// enables all three, and ticking every row disables select-all.
		Assert.Equal("x-- x--", States(serverButtons) + " " + States(groupButtons));
		MouseDown(Servers, 0, 0, MouseButtons.Left);
		MouseDown(Groups, 0, 0, MouseButtons.Left);
		Assert.Equal("xxx xxx", States(serverButtons) + " " + States(groupButtons));
		Click("selectAllServersButton");
		Click("selectAllGroupsButton");
		Assert.Equal("-xx -xx", States(serverButtons) + " " + States(groupButtons));
		// Selecting the second server, which has no groups, disables every group button. After the
		// delete no server button is enabled.
		MouseDown(Servers, 1, 1, MouseButtons.Left);
		Assert.Equal("---", States(groupButtons));
		Click("deleteServersButton");
		Assert.Equal("---", States(serverButtons));
	}

	[Fact]
	public void SearchNeedsACheckedServerWithACheckedGroup()
	{
		// IsAtLeastOneServerAndOneGroupChecked needs both ticks on the same server. A ticked group
		// under an unticked server is not enough, and neither is a ticked server whose group was
		// unticked again.
		EmailExtractor.NNTPServers servers = new EmailExtractor.NNTPServers();
		NntpServerInfo server = new NntpServerInfo("a.example", 119);
		server.Groups.Add(new GroupEntry("g1"));
		servers.Add(server);
		server.Groups[0].active = true;
		Assert.False(servers.IsAtLeastOneServerAndOneGroupChecked());
		server.active = true;
		Assert.True(servers.IsAtLeastOneServerAndOneGroupChecked());
		server.Groups[0].active = false;
		Assert.False(servers.IsAtLeastOneServerAndOneGroupChecked());
	}
}

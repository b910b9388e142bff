/*
 * Drives the main window's Usenet side. The search button starts a background thread that walks
 * every active server and its active groups through a ScanSession. Each header callback takes the
 * first address from the From field, drops excluded domains and duplicates, and appends new ones
 * with a server#group source. Grid rows wrap NntpServerInfo and GroupEntry objects in their Tag,
 * so a toggle must update both the row and the tagged object. The shared stopRequested flag is the
 * stop request and emailTable holds the addresses already seen, so resetSearch must clear both
 * before each run.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using EmailExtractor;

public sealed partial class MainForm : Form {

	/// <summary>
	/// Shared setter pattern: called off the UI thread, the method re-enters itself through the
	/// synchronous Invoke and returns, so the control is only touched on the thread that owns it.
	/// </summary>
	private void SetFilterSaveEnabled(bool enabled) {
		if (this.InvokeRequired) {
			this.Invoke(new MethodInvoker(delegate { SetFilterSaveEnabled(enabled); }));
			return;
		}
		filterSaveButton.Enabled = enabled;
	}
	private void SetFilterExportEnabled(bool enabled) {
		if (this.InvokeRequired) {
			this.Invoke(new MethodInvoker(delegate { SetFilterExportEnabled(enabled); }));
			return;
		}
		filterExportButton.Enabled = enabled;
	}

	private void SetLogLabel9Visible(bool visible) {
		if (this.InvokeRequired) {
			this.Invoke(new MethodInvoker(delegate { SetLogLabel9Visible(visible); }));
			return;
		}
		logStatusLabel9.Visible = visible;
	}
	private void SetLogLabel10Visible(bool visible) {
		if (this.InvokeRequired) {
			this.Invoke(new MethodInvoker(delegate { SetLogLabel10Visible(visible); }));
			return;
		}
		logStatusLabel10.Visible = visible;
	}
	private void SetHistoryStatusText(string text) {
		if (this.InvokeRequired) {
			this.Invoke(new MethodInvoker(delegate { SetHistoryStatusText(text); }));
			return;
		}
		historyStatusLabel1.Text = text;
	}
	private void SetLogLabel6Visible(bool visible) {
		if (this.InvokeRequired) {
			this.Invoke(new MethodInvoker(delegate { SetLogLabel6Visible(visible); }));
			return;
		}
		logStatusLabel6.Visible = visible;
	}

	/// <summary>
	/// Builds an entry for the account list. number must be a decimal integer string, because
	/// int.Parse throws on anything else, an empty string included.
	/// </summary>
	private void AddAccountEmail(string number, string email, string name, string account) {
		EmailExtractor.EmailEntry article;

		if (this.InvokeRequired) {
			this.Invoke(new MethodInvoker(delegate { AddAccountEmail(number, email, name, account); }));
		} else {
			article = new EmailExtractor.EmailEntry();
			article.Number = int.Parse(number);
			article.Email = email;
			article.Name = name;
			article.Account = account;
			ResultStore.AccountEmails().Add(article);
		}

		// Reached on both branches. After a marshalled call the calling thread pumps messages here
		// too, and the UI thread has already pumped once inside the inner call.
		Application.DoEvents();
		Application.DoEvents();
	}
	private void SetLogLabel7Visible(bool visible) {
		if (this.InvokeRequired) {
			this.Invoke(new MethodInvoker(delegate { SetLogLabel7Visible(visible); }));
			return;
		}
		logStatusLabel7.Visible = visible;
	}
	/// <summary>
	/// Unlike the early-return setters, the detail and log text setters pump messages twice after
	/// every update, including on the calling thread when the update was marshalled.
	/// </summary>
	private void SetDetailLabel7Visible(bool visible) {
		if (this.InvokeRequired) {
			this.Invoke(new MethodInvoker(delegate { SetDetailLabel7Visible(visible); }));
		} else {
			detailStatusLabel7.Visible = visible;
		}
		Application.DoEvents();
		Application.DoEvents();
	}
	private void SetDetailStatusText(string text) {
		if (this.InvokeRequired) {
			this.Invoke(new MethodInvoker(delegate { SetDetailStatusText(text); }));
		} else {
			detailStatusLabel1.Text = text;
		}
		Application.DoEvents();
		Application.DoEvents();
	}

	/// <summary>
	/// Works like AddAccountEmail but records the source file and pumps messages only once; the
	/// same int.Parse rule applies to number.
	/// </summary>
	private void AddExtractedEmail(string number, string email, string name, string file) {
		EmailExtractor.EmailEntry article;

		if (this.InvokeRequired) {
			this.Invoke(new MethodInvoker(delegate { AddExtractedEmail(number, email, name, file); }));
		} else {
			article = new EmailExtractor.EmailEntry();
			article.Number = int.Parse(number);
			article.Email = email;
			article.Name = name;
			article.File = file;
			ResultStore.ExtractedEmails().Add(article);
		}

		Application.DoEvents();
	}
	private void SetDetailLabel4Text(string text) {
		if (this.InvokeRequired) {
			this.Invoke(new MethodInvoker(delegate { SetDetailLabel4Text(text); }));
		} else {
			detailStatusLabel4.Text = text;
		}
		Application.DoEvents();
		Application.DoEvents();
	}

	private void SetLogStatusText(string text) {
		if (this.InvokeRequired) {
			this.Invoke(new MethodInvoker(delegate { SetLogStatusText(text); }));
		} else {
			logStatusLabel1.Text = text;
		}
		Application.DoEvents();
		Application.DoEvents();
	}

	private void SetDetailLabel6Text(string text) {
		if (this.InvokeRequired) {
			this.Invoke(new MethodInvoker(delegate { SetDetailLabel6Text(text); }));
		} else {
			detailStatusLabel6.Text = text;
		}
		Application.DoEvents();
		Application.DoEvents();
	}

	/// <summary>
	/// Marshalling means the clear always runs on the form's thread, whichever thread asks for it.
	/// </summary>
	private void ClearFilteredEmails() {
		if (this.InvokeRequired) {
			this.Invoke(new MethodInvoker(ClearFilteredEmails));
			return;
		}

		ResultStore.FilteredEmails().Clear();
	}

	/// <summary>
	/// Always shows the asterisk icon. When the call is marshalled, the calling thread waits until
	/// the user closes the box.
	/// </summary>
	private void ShowMessage(string text, string caption, MessageBoxButtons buttons) {
		if (this.InvokeRequired) {
			this.Invoke(new MethodInvoker(delegate { ShowMessage(text, caption, buttons); }));
			return;
		}

		MessageBox.Show(this, text, caption, buttons, MessageBoxIcon.Asterisk);
	}

	private void OnEnableThreadCount(object sender, EventArgs e) {
		if (this.InvokeRequired) {
			this.Invoke(new MethodInvoker(delegate { OnEnableThreadCount(sender, e); }));
			return;
		}
		optionsThreadCount.Enabled = true;
	}
	private void OnDisableThreadCount(object sender, EventArgs e) {
		if (this.InvokeRequired) {
			this.Invoke(new MethodInvoker(delegate { OnDisableThreadCount(sender, e); }));
			return;
		}
		optionsThreadCount.Enabled = false;
	}

	/// <summary>
	/// The button caption selects the action. '&amp;Search' starts a run; any other caption, such
	/// as the 'Stop' set below, only raises stopRequested, which the search loop and header callback
	/// read as a request to stop.
	/// </summary>
	private void OnSearchButtonClick(object sender, EventArgs e) {
		Thread thread;

		if (searchButton.Text == "&Search") {
			// Refuses to start unless at least one checked server has at least one checked group.
			if (!AppConfig.AppContext.NNTPServers.IsAtLeastOneServerAndOneGroupChecked()) {
				MessageBox.Show(this, ResourceStrings.Get(-1138358388), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				return;
			}
			// Runs before the thread starts and lowers stopRequested and empties emailTable. Without it,
			// an earlier stop would end the new run at once and old addresses would be skipped as
			// duplicates.
			resetSearch();
			SetNntpStatusText(ResourceStrings.Get(-1138358307));
			// Shows the wait label and locks the other grids' buttons until RunNntpSearch restores
			// them at the end.
			SetWaitVisible(true);
			SetSaveEmailsEnabled(false);
			SetNntpClearEnabled(false);
			SetGridButtonsEnabled(false);
			SetGroupButtonsEnabled(false);

			thread = new Thread(new ThreadStart(RunNntpSearch));
			// As a background thread, it does not keep the process alive if the form closes
			// mid-search.
			thread.IsBackground = true;
			thread.Start();

			searchButton.Text = "Stop";
			searchButton.Image = ImageResources.GetStopImage();
			Application.DoEvents();
			return;
		}
		stopRequested = true;
	}

	/// <summary>
	/// Invoke moves the whole walk onto the UI thread, and the started thread only waits on it. The
	/// frequent Application.DoEvents calls let the Stop click and repaints through while headers
	/// arrive.
	/// </summary>
	private void RunNntpSearch() {
		ScanSession lib;
		string msg;

		if (this.InvokeRequired) {
			this.Invoke(new MethodInvoker(RunNntpSearch));
			return;
		}
		try {
			// Servers are visited in list order. Each active server that has groups gets its own
			// session, which is connected once and closed with bye after its active groups are
			// read.
			foreach (NntpServerInfo server in AppConfig.AppContext.NNTPServers) {
				Application.DoEvents();
				try {
					// stopRequested is tested before each server and each group, so a stop takes
					// effect at the next boundary and the group being read finishes first.
					if (stopRequested) {
						break;
					}

					if (server.active && server.Groups.Count > 0) {
						// The empty catch blocks skip any server whose session throws, including
						// during connect, and the loop moves on to the next server.
						lib = new ScanSession();
						try {
							lib.addHeaderReceivedHandler(
								new ProgressHandler(OnArticleHeaderReceived));

							lib.initialize(
								server.NewsServer,
								server.Port);

							// When connect returns false, no groups are read.
							if (lib.connect()) {
								foreach (GroupEntry group in server.Groups) {
									if (stopRequested) {
										break;
									}

									if (group.active) {
										lib.setNewsGroup(group.NewsGroup);
										// data reads the group's headers, and each header raises
										// OnArticleHeaderReceived through the handler registered
										// above.
										lib.data();
										Application.DoEvents();
									}
								}
							}
						} catch {
						} finally {
							// Closes a failed server's session too; the outer catch takes what it throws.
							lib.bye();
						}
					}
				} catch {
				}
				Application.DoEvents();
			}
		} catch {
		}

		Application.DoEvents();

		SetWaitVisible(false);
		SetSaveEmailsEnabled(true);
		SetNntpClearEnabled(true);
		SetGridButtonsEnabled(true);
		SetGroupButtonsEnabled(true);

		// If stopRequested is still true here, the run ended because Stop was requested rather than
		// because every server was finished.
		if (stopRequested)
			msg = "Server Test Stopped.";
		else
			msg = "Ensure searching completed.";

		ShowMessage(msg, string.Empty, MessageBoxButtons.OK);

		SetNntpStatusText(msg);

		// Restores the caption that OnSearchButtonClick tests, so the next click starts a new run.
		searchButton.Text = "&Search";
		searchButton.Image = ImageResources.GetSearchImage();
	}

	private void SetGridButtonsEnabled(bool enabled) {
		if (this.InvokeRequired) {
			this.Invoke(new MethodInvoker(delegate { SetGridButtonsEnabled(enabled); }));
			return;
		}
		addServerButton.Enabled = enabled;
		deleteServersButton.Enabled = enabled;
		selectAllServersButton.Enabled = enabled;
		deselectAllServersButton.Enabled = enabled;
		loadServersButton.Enabled = enabled;
	}
	private void SetGroupButtonsEnabled(bool enabled) {
		if (this.InvokeRequired) {
			this.Invoke(new MethodInvoker(delegate { SetGroupButtonsEnabled(enabled); }));
			return;
		}
		addGroupButton.Enabled = enabled;
		deleteGroupsButton.Enabled = enabled;
		selectAllGroupsButton.Enabled = enabled;
		deselectAllGroupsButton.Enabled = enabled;
		retrieveGroupsButton.Enabled = enabled;
	}
	private void SetNntpClearEnabled(bool enabled) {
		if (this.InvokeRequired) {
			this.Invoke(new MethodInvoker(delegate { SetNntpClearEnabled(enabled); }));
			return;
		}
		resetButton.Enabled = enabled;
	}
	private void SetSaveEmailsEnabled(bool enabled) {
		if (this.InvokeRequired) {
			this.Invoke(new MethodInvoker(delegate { SetSaveEmailsEnabled(enabled); }));
			return;
		}
		saveEmailsButton.Enabled = enabled;
	}

	private void OnArticleHeaderReceived(object sender, EmailExtractor.ArticleHeader e) {
		MatchCollection matches;
		string email;
		string source;

		if (this.InvokeRequired) {
			this.Invoke(new MethodInvoker(delegate { OnArticleHeaderReceived(sender, e); }));
			return;
		}
		try {
			// Headers that arrive after a stop request are ignored.
			if (stopRequested) {
				return;
			}

			// The lock guards the check-then-add below so one address cannot be added twice. The
			// finally block releases it, even on the early return for an excluded address.
			Monitor.Enter(emailTable.SyncRoot);
			try {
				matches = EmailParsing.Matches(e.From);
				if (matches.Count > 0) {
					email = matches[0].Value.ToLower().Trim();
					source = e.NewsServer + '#' + e.NewsGroup;

					// Excluded addresses are never put in emailTable, so every later header carrying
					// one is checked again.
					if (AppConfig.AppContext.ExcludedDomains.IsExcluded(email)) {
						return;
					}

					if (!emailTable.ContainsKey(email)) {
						emailTable.Add(email, string.Empty);
						// Because this code already runs on the UI thread, Invoke executes
						// AddNntpEmail at once while the lock is still held.
						this.Invoke(new MethodInvoker(delegate { AddNntpEmail(email, source); }));
					}
				}
			} finally {
				Monitor.Exit(emailTable.SyncRoot);
			}
		} catch {
		}
		Application.DoEvents();
	}
	/// <summary>
	/// Saving needs at least one collected address and a registration. Unregistered users get the
	/// registration dialog and nothing is saved.
	/// </summary>
	private void OnSaveEmails(object sender, EventArgs e) {
		if (ResultStore.NntpEmails().Count > 0) {
			if (!ActivationChecker.IsRegistered()) {
				var saveRegisterForm = new RegistrationForm();
				saveRegisterForm.ShowDialog(this);
				return;
			}
			var saveDialog = new AccountListDialog();
			saveDialog.extractedEmails = ResultStore.NntpEmails();
			saveDialog.ShowDialog(this);
			return;
		}
		var msg = "All email address list is empty.";
		MessageBox.Show(this, msg, string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
	}

	private void OnResetSearch(object sender, EventArgs e) {
		resetSearch();
	}

	/// <summary>
	/// Resets everything a run depends on: both address tables, the stop flag, the collected list
	/// and the status labels.
	/// </summary>
	private void resetSearch() {
		if (this.InvokeRequired) {
			this.Invoke(new MethodInvoker(resetSearch));
			return;
		}
		emailTable.Clear();
		failedUrlTable.Clear();
		stopRequested = false;

		ResultStore.NntpEmails().Clear();

		SetNntpLabel6Text("");
		SetNntpLabel4Text("");
		SetNntpStatusText("1- Create searching list");
		SetWaitVisible(false);
	}

	private void SetWaitVisible(bool visible) {
		if (this.InvokeRequired) {
			this.Invoke(new MethodInvoker(delegate { SetWaitVisible(visible); }));
			return;
		}
		logStatusLabel8.Visible = visible;
		Application.DoEvents();
	}

	private void SetNntpStatusText(string text) {
		if (this.InvokeRequired) {
			this.Invoke(new MethodInvoker(delegate { SetNntpStatusText(text); }));
			return;
		}
		nntpStatusLabel1.Text = text;
		Application.DoEvents();
	}

	private void SetNntpLabel4Text(string text) {
		if (this.InvokeRequired) {
			this.Invoke(new MethodInvoker(delegate { SetNntpLabel4Text(text); }));
			return;
		}
		nntpStatusLabel4.Text = text;
		Application.DoEvents();
	}

	private void SetNntpLabel6Text(string text) {
		if (this.InvokeRequired) {
			this.Invoke(new MethodInvoker(delegate { SetNntpLabel6Text(text); }));
			return;
		}
		nntpStatusLabel6.Text = text;
		Application.DoEvents();
	}

	/// <summary>
	/// A server is added only when the dialog is confirmed. The new entry goes to the end of the
	/// configured list, and then the view and the button states are refreshed.
	/// </summary>
	private void OnAddServer(object sender, EventArgs e) {
		ServerEditDialog newsServerPropertiesForm =
			new ServerEditDialog(ServerEditDialog.DialogMode.Add);

		if (newsServerPropertiesForm.ShowDialog(this) == DialogResult.OK) {
			string newsServer = newsServerPropertiesForm.GetNewsServer();
			int port = newsServerPropertiesForm.GetPort();
			NntpServerInfo server = new NntpServerInfo(newsServer, port);
			AppConfig.AppContext.NNTPServers.Add(server);
			RefreshNntpServers();
			RefreshApp();
		}
	}

	/// <summary>
	/// Deletes the checked servers. A new list keeps every server whose active flag is false and
	/// replaces the configured list, so the removed servers' groups go with them.
	/// </summary>
	private void OnDeleteActiveServers(object sender, EventArgs e) {
		string allServers = "All Servers";
		string message =
			allServers + " and all of their groups will be deleted!" + "\r\n" +
			"Are you sure ?";
		if (DialogResult.No == MessageBox.Show(this, message, "New Server",
			MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk)) {
			return;
		}
		this.Cursor = Cursors.WaitCursor;
		try {
			EmailExtractor.NNTPServers servers = new EmailExtractor.NNTPServers();
			foreach (NntpServerInfo server in AppConfig.AppContext.NNTPServers) {
				if (!server.active)
					servers.Add(server);
			}
			AppConfig.AppContext.NNTPServers = servers;
			RefreshNntpServers();
			// Rebuilds the group rows for whichever server row is now selected.
			ShowSelectedServerGroups();
			RefreshApp();
		} finally {
			this.Cursor = Cursors.Default;
		}
	}

	private void OnSelectAllServers(object sender, EventArgs e) {
		CheckOrUncheckAll(true);
	}
	/// <summary>
	/// Sets both the row entry's Active and the tagged NntpServerInfo's active flag, so the view
	/// and the configuration agree; ResetBindings then redraws every row.
	/// </summary>
	private void CheckOrUncheckAll(bool check) {
		NntpServerInfo server;

		if (this.InvokeRequired) {
			this.Invoke(new MethodInvoker(delegate { CheckOrUncheckAll(check); }));
			return;
		}
		foreach (EmailExtractor.NntpEntry entry in ResultStore.Servers()) {
			entry.Active = check;
			server = (NntpServerInfo)entry.Tag;
			server.active = check;
		}
		serverBindingSource.ResetBindings(true);
		this.RefreshApp();
	}

	private void OnDeselectAllServers(object sender, EventArgs e) {
		if (this.InvokeRequired) {
			this.Invoke(new MethodInvoker(delegate { OnDeselectAllServers(sender, e); }));
			return;
		}
		CheckOrUncheckAll(false);
	}

	/// <summary>
	/// Loading replaces the whole server list, so existing servers trigger a Yes/No warning first.
	/// A failure in Load is shown with its message and leaves the current list in place.
	/// </summary>
	private void OnLoadServers(object sender, EventArgs e) {
		if (AppConfig.AppContext.NNTPServers.Count > 0) {
			DialogResult result = MessageBox.Show(this,
				ResourceStrings.Get(-1138358593),
				ResourceStrings.Get(-1138360046),
				MessageBoxButtons.YesNo,
				MessageBoxIcon.Warning);
			if (result == DialogResult.No)
				return;
		}
		this.Cursor = Cursors.WaitCursor;
		try {
			try {
				AppConfig.AppContext.NNTPServers = ServerLoader.Load().Servers;
				RefreshNntpServers();
				RefreshApp();
			} catch (Exception ex) {
				MessageBox.Show(this, ResourceStrings.Get(-1138360014) + ex.Message,
					ResourceStrings.Get(-1138359968),
					MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
			}
		} finally {
			this.Cursor = Cursors.Default;
		}
	}

	private void RefreshApp() {
		if (this.InvokeRequired) {
			this.Invoke(new MethodInvoker(RefreshApp));
			return;
		}
		UpdateButtonsState();
		UpdateGroupButtonsState();
		Application.DoEvents();
	}

	/// <summary>
	/// Counts the checked cells in column 0 of ServerGrid and sets three buttons. No rows disables
	/// all three; none checked enables only select all; all checked enables deselect all and delete
	/// but not select all; a mix enables all three. For example, 4 rows with 2 checked falls to the last case.
	/// </summary>
	private void UpdateButtonsState() {
		int activeServers;
		int total_servers;
		DataGridViewCheckBoxCell checkBoxCell;

		if (this.InvokeRequired) {
			this.Invoke(new MethodInvoker(UpdateButtonsState));
			return;
		}
		activeServers = 0;
		total_servers = ServerGrid.Rows.Count;
		foreach (DataGridViewRow row in
			this.ServerGrid.Rows) {
			checkBoxCell = (DataGridViewCheckBoxCell)row.Cells[0];
			// The cell value's text is parsed, so it must read True or False.
			if (bool.Parse(checkBoxCell.Value.ToString())) {
				activeServers++;
			}
		}
		if (total_servers == 0) {
			this.selectAllServersButton.Enabled = false;
			this.deselectAllServersButton.Enabled = false;
			this.deleteServersButton.Enabled = false;
			return;
		}
		if (activeServers == 0) {
			this.selectAllServersButton.Enabled = true;
			this.deselectAllServersButton.Enabled = false;
			this.deleteServersButton.Enabled = false;
			return;
		}
		if (total_servers == activeServers) {
			this.selectAllServersButton.Enabled = false;
			this.deselectAllServersButton.Enabled = true;
			this.deleteServersButton.Enabled = true;
			return;
		}
		this.selectAllServersButton.Enabled = true;
		this.deselectAllServersButton.Enabled = true;
		this.deleteServersButton.Enabled = true;
	}
	/// <summary>
	/// Applies the same rules as UpdateButtonsState to GroupGrid and its select all, deselect all
	/// and delete buttons. For example, 5 rows with all 5 checked disables select all and enables
	/// deselect all and delete.
	/// </summary>
	private void UpdateGroupButtonsState() {
		int activeGroups;
		int total_groups;
		DataGridViewCheckBoxCell checkBoxCell;

		if (this.InvokeRequired) {
			this.Invoke(new MethodInvoker(UpdateGroupButtonsState));
			return;
		}
		activeGroups = 0;
		total_groups = GroupGrid.Rows.Count;
		foreach (DataGridViewRow row in
			this.GroupGrid.Rows) {
			checkBoxCell = (DataGridViewCheckBoxCell)row.Cells[0];
			if (bool.Parse(checkBoxCell.Value.ToString())) {
				activeGroups++;
			}
		}
		if (total_groups == 0) {
			this.selectAllGroupsButton.Enabled = false;
			this.deselectAllGroupsButton.Enabled = false;
			this.deleteGroupsButton.Enabled = false;
			return;
		}
		if (activeGroups == 0) {
			this.selectAllGroupsButton.Enabled = true;
			this.deselectAllGroupsButton.Enabled = false;
			this.deleteGroupsButton.Enabled = false;
			return;
		}
		if (total_groups == activeGroups) {
			this.selectAllGroupsButton.Enabled = false;
			this.deselectAllGroupsButton.Enabled = true;
			this.deleteGroupsButton.Enabled = true;
			return;
		}
		this.selectAllGroupsButton.Enabled = true;
		this.deselectAllGroupsButton.Enabled = true;
		this.deleteGroupsButton.Enabled = true;
	}

	/// <summary>
	/// Adds a group to the server selected in ServerGrid. The GroupEntry goes into the server's
	/// Groups, a row entry tagged with it goes into the displayed group list, and then the
	/// configuration is saved.
	/// </summary>
	private void OnAddGroup(object sender, EventArgs e) {
		if (ServerGrid.SelectedRows.Count > 0) {
			EmailExtractor.NntpEntry entry =
				(EmailExtractor.NntpEntry)ServerGrid.SelectedRows[0].DataBoundItem;
			NntpServerInfo server = (NntpServerInfo)entry.Tag;

			GroupEditDialog groupForm =
				new GroupEditDialog(GroupEditDialog.DialogMode.Add, server);

			if (DialogResult.OK == groupForm.ShowDialog(this)) {
				GroupEntry newsGroup = new GroupEntry(groupForm.GetNewsGroup());
				server.Groups.Add(newsGroup);

				EmailExtractor.NntpEntry entry2 = new EmailExtractor.NntpEntry();
				entry2.Tag = newsGroup;
				entry2.Active = newsGroup.active;
				entry2.NewsGroup = newsGroup.NewsGroup;
				ResultStore.Groups().Add(entry2);

				groupBindingSource.ResetBindings(true);
				AppConfig.Save();
				RefreshApp();
			}
		}
	}

	/// <summary>
	/// Removes the selected server's checked groups by keeping only the inactive ones, saves, and
	/// rebuilds the rows. With no server selected nothing is removed, although the confirmation has
	/// already been shown.
	/// </summary>
	private void OnDeleteActiveGroups(object sender, EventArgs e) {
		if (DialogResult.No == MessageBox.Show(this,
			ResourceStrings.Get(-1138359923),
			ResourceStrings.Get(-1138359869),
			MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk)) {
			return;
		}
		this.Cursor = Cursors.WaitCursor;
		try {
			if (ServerGrid.SelectedRows.Count > 0) {
				EmailExtractor.NntpEntry entry =
					(EmailExtractor.NntpEntry)ServerGrid.SelectedRows[0].DataBoundItem;
				NntpServerInfo server = (NntpServerInfo)entry.Tag;

				EmailExtractor.NewsGroups groups = new EmailExtractor.NewsGroups();
				foreach (GroupEntry group in server.Groups) {
					if (!group.active)
						groups.Add(group);
				}
				server.Groups = groups;
				AppConfig.Save();
				ShowSelectedServerGroups();
				RefreshApp();
			}
		} finally {
			this.Cursor = Cursors.Default;
		}
	}

	private void OnSelectAllGroups(object sender, EventArgs e) {
		CheckOrUncheckAllGroups(true);
	}
	private void CheckOrUncheckAllGroups(bool check) {
		GroupEntry group;

		if (this.InvokeRequired) {
			this.Invoke(new MethodInvoker(delegate { CheckOrUncheckAllGroups(check); }));
			return;
		}
		foreach (EmailExtractor.NntpEntry entry in ResultStore.Groups()) {
			entry.Active = check;
			group = (GroupEntry)entry.Tag;
			group.active = check;
		}
		groupBindingSource.ResetBindings(true);
		this.RefreshApp();
	}
	private void OnDeselectAllGroups(object sender, EventArgs e) {
		CheckOrUncheckAllGroups(false);
	}

	/// <summary>
	/// Fetches the selected server's full group list. If the server already has groups, a Yes/No
	/// warning appears and No cancels the fetch. The session is kept in groupSession so that
	/// OnGroupReceived can detach itself from it.
	/// </summary>
	private void OnRetrieveGroups(object sender, EventArgs e) {
		if (ServerGrid.SelectedRows.Count > 0) {
			EmailExtractor.NntpEntry entry =
				(EmailExtractor.NntpEntry)ServerGrid.SelectedRows[0].DataBoundItem;
			NntpServerInfo server = (NntpServerInfo)entry.Tag;

			if (server.Groups.Count > 0) {
				var message =
					"Group(s) are exist,\r\n";
				message +=
					"Are you sure for deleting the selected news server ?";
				DialogResult result = MessageBox.Show(this, message,
					"News server manager",
					MessageBoxButtons.YesNo,
					MessageBoxIcon.Warning);
				if (result == DialogResult.No)
					return;
			}

			Cursor = Cursors.WaitCursor;
			try {
				groupSession = new ScanSession();
				groupSession.addParsedArgsEventHandlers(
					new ParsedArgsEventHandler(OnGroupReceived));

				try {
					// The confirmed warning drops the server's old groups, so the received ones
					// replace them.
					server.Groups.Clear();
					ResultStore.Groups().Clear();

					groupSession.initialize(
						server.NewsServer,
						server.Port);
				} catch {
				}
				// connect sits outside the inner try blocks, so an exception from it reaches the
				// caller after finally has reset the cursor.
				groupSession.connect();
				try {
					// list drives the callbacks: each group name returned raises OnGroupReceived.
					groupSession.list();
					groupSession.bye();
				} catch {
				}
			} finally {
				Cursor = Cursors.Default;
			}
		}
	}
	private void OnGroupReceived(string newsServer, string newsGroupName) {
		NntpServerInfo server;
		GroupEntry newsGroup;
		EmailExtractor.NntpEntry entry2;

		if (this.InvokeRequired) {
			this.Invoke(new MethodInvoker(delegate { OnGroupReceived(newsServer, newsGroupName); }));
			return;
		}
		// groupLimit counts down across callbacks, and only the call that brings it to exactly
		// zero detaches the handler. That call still adds its own group below; for example,
		// starting at 3, the third call reaches zero, detaches, and adds its group.
		if (--groupLimit == 0) {
			groupSession.removeParsedArgsEventHandlers(
				new ParsedArgsEventHandler(OnGroupReceived));
		}

		if (ServerGrid.SelectedRows.Count > 0) {
			server = (NntpServerInfo)((EmailExtractor.NntpEntry)ServerGrid.SelectedRows[0].DataBoundItem).Tag;
			// Names are kept only while the selected server row matches the host that sent them.
			// Once the selection moves to another server, the handler detaches instead.
			if (newsServer == server.NewsServer) {
				newsGroup = new GroupEntry(newsGroupName);
				server.Groups.Add(newsGroup);
				entry2 = new EmailExtractor.NntpEntry();
				entry2.Tag = newsGroup;
				entry2.Active = newsGroup.active;
				entry2.NewsGroup = newsGroup.NewsGroup;
				ResultStore.Groups().Add(entry2);
				// The count comes from server.Groups.
				groupCountLabel.Text = server.Groups.Count.ToString();
			} else {
				groupSession.removeParsedArgsEventHandlers(
					new ParsedArgsEventHandler(OnGroupReceived));
			}
		}
		Application.DoEvents();
	}

	/// <summary>
	/// Rebuilds the displayed group rows from the selected server's Groups, tags each row with its
	/// GroupEntry, and rebinds groupBindingSource to the new list. Without a selection the rows are
	/// left as they were.
	/// </summary>
	private void ShowSelectedServerGroups() {
		NntpServerInfo server;
		GroupList<EmailExtractor.NntpEntry> list;

		if (this.InvokeRequired) {
			this.Invoke(new MethodInvoker(ShowSelectedServerGroups));
			return;
		}
		if (ServerGrid.SelectedRows.Count > 0) {
			EmailExtractor.NntpEntry entry =
				(EmailExtractor.NntpEntry)ServerGrid.SelectedRows[0].DataBoundItem;
			server = (NntpServerInfo)entry.Tag;

			groupCountLabel.Text = string.Empty;

			ResultStore.Groups().Clear();

			list = new GroupList<EmailExtractor.NntpEntry>();

			foreach (GroupEntry group in server.Groups) {
				EmailExtractor.NntpEntry newEntry = new EmailExtractor.NntpEntry();
				newEntry.Tag = group;
				newEntry.Active = group.active;
				newEntry.NewsGroup = group.NewsGroup;
				list.Add(newEntry);
			}
			ResultStore.SetGroups(list);

			groupBindingSource.DataSource =
				ResultStore.Groups();

			groupCountLabel.Text =
				ResultStore.Groups().Count.ToString();
		}
		Application.DoEvents();
	}

	private void ServerGrid_SelectionChanged(object sender, EventArgs e) {
		ShowSelectedServerGroups();
	}

	#region GroupGrid

	/// <summary>
	/// Enables the selected group in both its row and its GroupEntry, saves the configuration,
	/// refreshes only that row, and then recounts the button states.
	/// </summary>
	private void EnableSelectedGroup(object sender, EventArgs e) {
		if (GroupGrid.SelectedRows.Count > 0) {
			EmailExtractor.NntpEntry entry =
				(EmailExtractor.NntpEntry)GroupGrid.SelectedRows[0].DataBoundItem;
			entry.Active = true;
			GroupEntry group = (GroupEntry)entry.Tag;
			group.active = true;
			AppConfig.Save();
			groupBindingSource.ResetCurrentItem();
			RefreshApp();
		}
	}

	/// <summary>
	/// Mirrors the enable handler, writing false to the row, the GroupEntry and the saved
	/// configuration.
	/// </summary>
	private void DisableSelectedGroup(object sender, EventArgs e) {
		if (GroupGrid.SelectedRows.Count > 0) {
			EmailExtractor.NntpEntry entry =
				(EmailExtractor.NntpEntry)GroupGrid.SelectedRows[0].DataBoundItem;
			entry.Active = false;
			GroupEntry group = (GroupEntry)entry.Tag;
			group.active = false;
			AppConfig.Save();
			groupBindingSource.ResetCurrentItem();
			RefreshApp();
		}
	}

	#endregion

	/// <summary>
	/// Appends a collected address to the results grid, its server#group source in Account.
	/// </summary>
	private void AddNntpEmail(string email, string source) {
		EmailExtractor.EmailEntry entry = new EmailExtractor.EmailEntry();
		entry.Number = ResultStore.NntpEmails().Count + 1;
		entry.Email = email;
		entry.Account = source;
		ResultStore.NntpEmails().Add(entry);
	}

	/// <summary>
	/// Rebuilds the server rows from the configured servers, each row tagged with its server, and
	/// saves the configuration.
	/// </summary>
	private void RefreshNntpServers() {
		ResultStore.Servers().Clear();
		foreach (NntpServerInfo server in AppConfig.AppContext.NNTPServers) {
			EmailExtractor.NntpEntry entry = new EmailExtractor.NntpEntry();
			entry.Tag = server;
			entry.Active = server.active;
			entry.NewsServer = server.NewsServer;
			entry.Port = server.Port;
			ResultStore.Servers().Add(entry);
		}
		serverCountLabel.Text = ResultStore.Servers().Count.ToString();
		AppConfig.Save();
	}

	private void SetImportEnabled(bool enabled) {
		if (this.InvokeRequired) {
			this.Invoke(new MethodInvoker(delegate { SetImportEnabled(enabled); }));
			return;
		}
		importButton.Enabled = enabled;
	}
	private void SetCrawlEnabled(bool enabled) {
		if (this.InvokeRequired) {
			this.Invoke(new MethodInvoker(delegate { SetCrawlEnabled(enabled); }));
			return;
		}
		crawlButton.Enabled = enabled;
	}

	/// <summary>
	/// Scans the checked mail accounts and lists each sender found with the account it came from;
	/// the scanner's status goes to the log label.
	/// </summary>
	private void OnCrawlAccounts(object sender, EventArgs e) {
		AccountScanner scanner = new AccountScanner();
		scanner.AddStatusChanged(SetLogStatusText);
		scanner.AddMailFound(delegate (ExtractionResult found) {
			AddAccountEmail((ResultStore.AccountEmails().Count + 1).ToString(), found.fromemail, found.fromname, found.fromaccount);
		});
		ResultStore.AccountEmails().Clear();
		SetCrawlEnabled(false);
		try {
			scanner.Start(AppConfig.AppContext.mAccounts);
		} finally {
			SetCrawlEnabled(true);
		}
	}

	/*
	 * Handles the main window's grid, menu and help events. The mouse-down handlers on ServerGrid,
	 * GroupGrid and accountGrid select the clicked row. A left click on the column 0 check box writes
	 * the inverse of its value to both the bound entry and the settings object behind it, then calls
	 * AppConfig.Save, so each tick is stored at once. Right clicks enable context menu items from the
	 * row's check state, and the remove handlers ask for confirmation and then drop the item from both
	 * the settings and the ResultStore list behind the grid. CheckForUpdates downloads an XML document
	 * and compares its Version element with the running version through IsNewerVersion.
	 */
	/// <summary>
	/// Needs a selected row in both grids. The ServerGrid row supplies the NntpServerInfo whose
	/// Groups loses the group named by its NewsGroup, and the GroupGrid row is the entry removed from
	/// ResultStore's group list.
	/// </summary>
	private void DeleteSelectedGroup(object sender, EventArgs e)
	{
		if (GroupGrid.SelectedRows.Count > 0 && ServerGrid.SelectedRows.Count > 0)
		{
			if (DialogResult.No == MessageBox.Show(this,"Are you sure you want to remove the selected intem?","Question",MessageBoxButtons.YesNo,MessageBoxIcon.Asterisk))
				return;

			EmailExtractor.NntpEntry nntpEntry = (EmailExtractor.NntpEntry)this.ServerGrid.SelectedRows[0].DataBoundItem;
			EmailExtractor.NntpEntry nntpEntryGroup = (EmailExtractor.NntpEntry)this.GroupGrid.SelectedRows[0].DataBoundItem;
			GroupEntry groupEntry = (GroupEntry)nntpEntryGroup.Tag;
			((NntpServerInfo)nntpEntry.Tag).Groups.Remove(groupEntry.NewsGroup);
			ResultStore.Groups().Remove(nntpEntryGroup);

			// Refresh state text views
			this.groupCountLabel.Text = this.GroupGrid.Rows.Count.ToString();

			RefreshApp();
		}
	}

	/// <summary>
	/// Sets two flags to true: Active on the grid's NntpEntry and active on the NntpServerInfo in
	/// its Tag. It saves both before ResetCurrentItem redraws the row.
	/// </summary>
	private void EnableSelectedServer(object sender, EventArgs e)
	{
		if (this.ServerGrid.SelectedRows.Count > 0)
		{
			EmailExtractor.NntpEntry nntpEntry = (EmailExtractor.NntpEntry)this.ServerGrid.SelectedRows[0].DataBoundItem;
			nntpEntry.Active = true;

			NntpServerInfo serverInfo = (NntpServerInfo)(nntpEntry.Tag);
			serverInfo.active = true;

			AppConfig.Save();

			this.serverBindingSource.ResetCurrentItem();
			this.RefreshApp();
		}
	}

	/// <summary>
	/// Writes false to the same two flags as EnableSelectedServer, then saves and redraws.
	/// </summary>
	private void DisableSelectedServer(object sender, EventArgs e)
	{
		if (this.ServerGrid.SelectedRows.Count > 0)
		{
			EmailExtractor.NntpEntry nntpEntry = (EmailExtractor.NntpEntry)this.ServerGrid.SelectedRows[0].DataBoundItem;
			nntpEntry.Active = false;

			NntpServerInfo serverInfo = (NntpServerInfo)(nntpEntry.Tag);
			serverInfo.active = false;

			AppConfig.Save();

			this.serverBindingSource.ResetCurrentItem();
			this.RefreshApp();
		}
	}

	private void RemoveSelectedServer(object sender, EventArgs e)
	{
		if (this.ServerGrid.SelectedRows.Count > 0)
		{
			if (DialogResult.No == MessageBox.Show(this,"Are you sure you want to remove the selected intem?","Question",MessageBoxButtons.YesNo,MessageBoxIcon.Asterisk))
				return;

			EmailExtractor.NntpEntry nntpEntry = (EmailExtractor.NntpEntry)this.ServerGrid.SelectedRows[0].DataBoundItem;
			NntpServerInfo serverInfo = (NntpServerInfo)nntpEntry.Tag;
			// The server is keyed by its NewsServer in NNTPServers. The next line separately
			// removes the row's entry from the list ResultStore hands out.
			AppConfig.AppContext.NNTPServers.Remove(serverInfo.NewsServer);
			ResultStore.Servers().Remove(nntpEntry);

			// Refresh state text views
			this.serverCountLabel.Text = this.ServerGrid.Rows.Count.ToString();

			RefreshApp();
		}
	}

	private void HandleServerGridMouseDown(object sender,MouseEventArgs e)
	{
		System.Windows.Forms.DataGridView.HitTestInfo testInfo = this.ServerGrid.HitTest(e.X,e.Y);
		if (testInfo.RowIndex != -1)
		{
			System.Windows.Forms.DataGridViewRow row = this.ServerGrid.Rows[testInfo.RowIndex];
			row.Selected = true;

			System.Windows.Forms.DataGridViewCheckBoxCell cell  = (DataGridViewCheckBoxCell)row.Cells[0];
			// value is the check state before this click. For example, a ticked row (true) ends
			// with Active = false and active = false after a left click on its box.
			bool     value = bool.Parse(cell.Value.ToString());


			// Only a left click on column 0 toggles the row. A left click on another column only
			// selects it.
			if (e.Button==MouseButtons.Left && testInfo.ColumnIndex == 0)
			{
				EmailExtractor.NntpEntry nntpEntry = (EmailExtractor.NntpEntry)row.DataBoundItem;
				nntpEntry.Active = !value;

				NntpServerInfo serverInfo = (NntpServerInfo)(nntpEntry.Tag);
				serverInfo.active = !value;

				this.serverBindingSource.ResetCurrentItem();
				AppConfig.Save();
			}
			else
			{
				if (e.Button == MouseButtons.Right)
				{
					// A ticked server enables only uncheckNntpMenuItem, and an unticked one enables
					// only checkNntpMenuItem.
					if (value)
					{
						this.checkNntpMenuItem.Enabled = false;
						this.uncheckNntpMenuItem.Enabled = true;
					}
					else
					{
						this.checkNntpMenuItem.Enabled = true;
						this.uncheckNntpMenuItem.Enabled = false;
					}

					this.ServerGrid.ContextMenuStrip = nntpContextMenu;
				}
			}	
		}
		else
		{
			// Clicking outside any row detaches the menu, so no context menu opens there.
			this.ServerGrid.ContextMenuStrip = null;
		}

		RefreshApp();
	}
	
	/// <summary>
	/// Works like HandleServerGridMouseDown, but on GroupGrid it flips the GroupEntry's active
	/// and uses groupContextMenu. In that menu, uncheckGroupMenuItem is enabled for ticked rows and
	/// checkGroupMenuItem for unticked ones.
	/// </summary>
	private void HandleGroupGridMouseDown(object sender, MouseEventArgs e)
	{
		System.Windows.Forms.DataGridView.HitTestInfo testInfo = this.GroupGrid.HitTest(e.X,e.Y);
		if (testInfo.RowIndex != -1)
		{
			System.Windows.Forms.DataGridViewRow row = this.GroupGrid.Rows[testInfo.RowIndex];
			row.Selected = true;
		
			System.Windows.Forms.DataGridViewCheckBoxCell cell  =(DataGridViewCheckBoxCell)row.Cells[0];
			bool     value = bool.Parse(cell.Value.ToString());


			if (e.Button==MouseButtons.Left && testInfo.ColumnIndex == 0)
			{
				EmailExtractor.NntpEntry nntpEntry = (EmailExtractor.NntpEntry)row.DataBoundItem;
				nntpEntry.Active = !value;

				GroupEntry groupEntry = (GroupEntry)(nntpEntry.Tag);
				groupEntry.active = !value;

				AppConfig.Save();
				this.groupBindingSource.ResetCurrentItem();
			}
			else
			{
				if (e.Button == MouseButtons.Right)
				{
					if (value)
					{
						this.checkGroupMenuItem.Enabled = false;
						this.uncheckGroupMenuItem.Enabled = true;
					}
					else
					{
						this.checkGroupMenuItem.Enabled = true;
						this.uncheckGroupMenuItem.Enabled = false;
					}

					this.GroupGrid.ContextMenuStrip = groupContextMenu;
				}
			}	
		}
		else
		{
			this.GroupGrid.ContextMenuStrip = null;
		}

		RefreshApp();
	}

	private void RefreshButtonStates(object sender,EventArgs e)
	{
		// Import and crawl are enabled only while accountGrid has at least one row. With zero
		// rows, both are turned off.
		bool active = (this.accountGrid.Rows.Count!=0);
		SetImportEnabled(active);
		SetCrawlEnabled(active);
	}

	/// <summary>
	/// Toggles an account on a left click in column 0. Other clicks only select the row, and no
	/// context menu is attached for this grid.
	/// </summary>
	private void HandleAccountGridMouseDown(object sender,MouseEventArgs e)
	{
		System.Windows.Forms.DataGridView.HitTestInfo testInfo = this.accountGrid.HitTest(e.X,e.Y);
		if (testInfo.RowIndex != -1)
		{
			System.Windows.Forms.DataGridViewRow row = this.accountGrid.Rows[testInfo.RowIndex];
			row.Selected = true;
		
			System.Windows.Forms.DataGridViewCheckBoxCell cell  =(DataGridViewCheckBoxCell)row.Cells[0];
			bool     value = bool.Parse(cell.Value.ToString());

			if (e.Button==MouseButtons.Left && testInfo.ColumnIndex == 0)
			{
				AccountEntry accountEntry = (AccountEntry)(row.DataBoundItem);
				accountEntry.Active = !value;

				// The Account record is found by the entry's server name and user name, and its
				// Checked flag is kept equal to the entry's Active.
				Account account = AppConfig.AppContext.mAccounts.Find(accountEntry.ServerName, accountEntry.UserName);
				account.Checked = !value;

				AppConfig.Save();
				this.accountBindings.ResetCurrentItem();

				RefreshApp();
			}
		}
	}

	private void ExitApplication(object sender, EventArgs e)
	{
		this.Close();
	}

	private void ShowSettingsDialog(object sender, System.EventArgs e)
	{
		SettingsDialog dialog = new SettingsDialog();
		dialog.ShowDialog(this);
	}

	/// <summary>
	/// Any failure to start the URL is caught and reported in a warning box, with the URL appended
	/// to a ResourceStrings.Get message.
	/// </summary>
	private void OpenHomepage(object sender, System.EventArgs e)
	{
		// Visit the page
		string url = CounterService.HomeUrl;
		try
		{
			Process.Start(url);
		}
		catch
		{
			MessageBox.Show(this, ResourceStrings.Get(-1138354868) + url, ResourceStrings.Get(-1138354788), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
		}
	}

	private void ShowAboutDialog(object sender, System.EventArgs e)
	{
		AboutDialog dialog = new AboutDialog();
		dialog.ShowDialog(this);
	}

	/// <summary>
	/// Opens CounterService.SupportUrl with the same failure message as OpenHomepage.
	/// </summary>
	private void OpenSupportPage(object sender, EventArgs e)
	{
		// Visit the page
		string url = CounterService.SupportUrl;
		try
		{
			Process.Start(url);
		}
		catch
		{
			MessageBox.Show(this, ResourceStrings.Get(-1138354868) + url, ResourceStrings.Get(-1138354788), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
		}
	}

	/// <summary>
	/// Opens CounterService.HomeUrl the same way as OpenHomepage.
	/// </summary>
	private void OpenWebsite(object sender, System.EventArgs e)
	{
		// Visit the page
		string url = CounterService.HomeUrl;
		try
		{
			Process.Start(url);
		}
		catch
		{
			MessageBox.Show(this, ResourceStrings.Get(-1138354868) + url, ResourceStrings.Get(-1138354788), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
		}
	}

	private void CheckForUpdates(object sender, EventArgs e)
	{
		string errorMsg = "Sorry. We are unable to check it due to Internet connection issues right now. Please try again later.";
		// A failed download, an empty response, unparsable XML or a missing Version, Text or Url
		// element each end in the same errorMsg box.
		try
		{
			string url = CounterService.UpdateXmlUrl;
			using (WebClient client = new WebClient())
			{
				using (Stream stream = client.OpenRead(url))
				{
					using(StreamReader reader = new StreamReader(stream))
					{
						string xml = reader.ReadToEnd();
						if (xml.Length > 0)
						{
							try
							{
								// Create a new XmlDocument.
								XmlDocument doc = new XmlDocument();
								// With no resolver, LoadXml does not fetch external entities or
								// DTDs named by the downloaded text.
								doc.XmlResolver = null;
								doc.LoadXml(xml);

								// The "//" path picks the first Version element anywhere in the
								// document. Its Major and Minor attributes must parse as integers,
								// or the inner catch shows errorMsg.
								XmlElement nodeVersion = (XmlElement)doc.SelectSingleNode("//Version");
								int major = int.Parse(nodeVersion.GetAttribute("Major"));
								int minor = int.Parse(nodeVersion.GetAttribute("Minor"));
								
								XmlElement nodeText = (XmlElement)doc.SelectSingleNode("//Text");
								string text = nodeText.InnerText;

								XmlElement nodeUrl = (XmlElement)doc.SelectSingleNode("//Url");
								string urlDownload = nodeUrl.InnerText;
								if (!IsNewerVersion(major,minor))
								{
									MessageBox.Show(this,"You are using the latest version.","Question",MessageBoxButtons.OK,MessageBoxIcon.Asterisk);
								}
								else
								{
									// The alert window gets the inner text of the Url and Text
									// elements and is shown modally over this form.
									VersionAlertWindow window = new VersionAlertWindow();
									window.SetUpdateUrl(urlDownload);
									window.SetUpdateText(text);
									window.ShowDialog(this);
								}
							}
							catch
							{
								MessageBox.Show(this,errorMsg,"Question",MessageBoxButtons.OK,MessageBoxIcon.Asterisk);
							}
						}
						else
						{
							MessageBox.Show(this,errorMsg,"Question",MessageBoxButtons.OK,MessageBoxIcon.Asterisk);
						}
					}					
				}
			}
		}
		catch
		{
			MessageBox.Show(this,errorMsg,"Question",MessageBoxButtons.OK,MessageBoxIcon.Asterisk);
		}						
	}

	/// <summary>
	/// Compares major first, and minor only when the majors are equal. With 2.5 running, online 3.0
	/// or 2.6 returns true, while 2.5, 2.4 or 1.9 returns false.
	/// </summary>
	private bool IsNewerVersion(int majorOnine, int minorOnine)
	{
		if (majorOnine > VersionInfo.GetMajorVersion())
		{
			return true;
		}
		else
		{
			if (majorOnine == VersionInfo.GetMajorVersion() && minorOnine > VersionInfo.GetMinorVersion())
			{
				return true;
			}	
		}

		return false;
	}

	private void ShowLicenseDialog(object sender, System.EventArgs e)
	{
		LicenseDialog dialog = new LicenseDialog();
		dialog.ShowDialog(this);
	}

	protected override void Dispose(bool disposing)
	{
		// The designer's components container is disposed only on an explicit Dispose (disposing
		// is true). The base Form then releases its own resources.
		if (disposing && components != null)
		{
			components.Dispose();
		}
		base.Dispose(disposing);
	}
}

/*
 * The main window's controls: a menu, the Usenet, Mail accounts and Options tabs and a status
 * strip. Button roles follow UpdateButtonsState and UpdateGroupButtonsState.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

public sealed partial class MainForm
{
	private IContainer components;
	private bool stopRequested;
	private Hashtable emailTable = new Hashtable();
	private Hashtable failedUrlTable = new Hashtable();
	private ScanSession groupSession;
	private int groupLimit;

	private BindingSource serverBindingSource;
	private BindingSource groupBindingSource;
	private BindingSource accountBindings;
	private DataGridView ServerGrid;
	private DataGridView GroupGrid;
	private DataGridView accountGrid;
	private DataGridView nntpEmailGrid;
	private DataGridView accountEmailGrid;
	private ContextMenuStrip nntpContextMenu;
	private ToolStripMenuItem checkNntpMenuItem;
	private ToolStripMenuItem uncheckNntpMenuItem;
	private ContextMenuStrip groupContextMenu;
	private ToolStripMenuItem checkGroupMenuItem;
	private ToolStripMenuItem uncheckGroupMenuItem;
	private Button addServerButton;
	private Button loadServersButton;
	private Button selectAllServersButton;
	private Button deselectAllServersButton;
	private Button deleteServersButton;
	private Button addGroupButton;
	private Button retrieveGroupsButton;
	private Button selectAllGroupsButton;
	private Button deselectAllGroupsButton;
	private Button deleteGroupsButton;
	private Button searchButton;
	private Button saveEmailsButton;
	private Button resetButton;
	private Button importButton;
	private Button crawlButton;
	private Button filterSaveButton;
	private Button filterExportButton;
	private NumericUpDown optionsThreadCount;
	private Label serverCountLabel;
	private Label groupCountLabel;
	private Label nntpStatusLabel1;
	private Label nntpStatusLabel4;
	private Label nntpStatusLabel6;
	private Label logStatusLabel1;
	private Label logStatusLabel6;
	private Label logStatusLabel7;
	private Label logStatusLabel8;
	private Label logStatusLabel9;
	private Label logStatusLabel10;
	private ToolStripStatusLabel detailStatusLabel1;
	private ToolStripStatusLabel detailStatusLabel4;
	private ToolStripStatusLabel detailStatusLabel6;
	private ToolStripStatusLabel detailStatusLabel7;
	private ToolStripStatusLabel historyStatusLabel1;

	public MainForm()
	{
		InitializeComponent();
		serverBindingSource.DataSource = ResultStore.Servers();
		groupBindingSource.DataSource = ResultStore.Groups();
		GroupList<AccountEntry> accounts = new GroupList<AccountEntry>();
		foreach (Account account in AppConfig.AppContext.mAccounts)
		{
			AccountEntry entry = new AccountEntry();
			entry.Active = account.Checked;
			entry.ServerName = account.Host;
			entry.UserName = account.User;
			accounts.Add(entry);
		}
		accountBindings.DataSource = accounts;
		RefreshNntpServers();
		resetSearch();
		Load += delegate { RefreshApp(); };
		// Ticks and removals that don't save at once are kept when the window closes. The group rows
		// stop following the server selection then: under Mono, the message pump in
		// ShowSelectedServerGroups would take the closing window's request to quit.
		FormClosed += delegate
		{
			AppConfig.Save();
			ServerGrid.SelectionChanged -= ServerGrid_SelectionChanged;
		};
	}

	private void InitializeComponent()
	{
		components = new Container();
		serverBindingSource = new BindingSource(components);
		groupBindingSource = new BindingSource(components);
		accountBindings = new BindingSource(components);

		checkNntpMenuItem = NewItem("Enable", EnableSelectedServer);
		uncheckNntpMenuItem = NewItem("Disable", DisableSelectedServer);
		nntpContextMenu = new ContextMenuStrip(components);
		nntpContextMenu.Items.AddRange(new ToolStripItem[] { checkNntpMenuItem, uncheckNntpMenuItem, NewItem("Remove", RemoveSelectedServer) });
		checkGroupMenuItem = NewItem("Enable", EnableSelectedGroup);
		uncheckGroupMenuItem = NewItem("Disable", DisableSelectedGroup);
		groupContextMenu = new ContextMenuStrip(components);
		groupContextMenu.Items.AddRange(new ToolStripItem[] { checkGroupMenuItem, uncheckGroupMenuItem, NewItem("Remove", DeleteSelectedGroup) });

		ServerGrid = NewGrid(serverBindingSource, "Active", "", "NewsServer", "Server", "Port", "Port");
		ServerGrid.MouseDown += HandleServerGridMouseDown;
		ServerGrid.SelectionChanged += ServerGrid_SelectionChanged;
		GroupGrid = NewGrid(groupBindingSource, "Active", "", "NewsGroup", "Group");
		GroupGrid.MouseDown += HandleGroupGridMouseDown;
		accountGrid = NewGrid(accountBindings, "Active", "", "ServerName", "Server", "UserName", "User");
		accountGrid.MouseDown += HandleAccountGridMouseDown;
		accountGrid.DataBindingComplete += RefreshButtonStates;
		nntpEmailGrid = NewGrid(new BindingSource(ResultStore.NntpEmails(), null), "Number", "#", "Email", "E-mail", "Account", "Source");
		accountEmailGrid = NewGrid(new BindingSource(ResultStore.AccountEmails(), null), "Number", "#", "Email", "E-mail", "Name", "Name", "Account", "Account");

		addServerButton = NewButton("Add server", OnAddServer);
		loadServersButton = NewButton("Load servers", OnLoadServers);
		selectAllServersButton = NewButton("Select all", OnSelectAllServers);
		deselectAllServersButton = NewButton("Deselect all", OnDeselectAllServers);
		deleteServersButton = NewButton("Delete checked", OnDeleteActiveServers);
		addGroupButton = NewButton("Add group", OnAddGroup);
		retrieveGroupsButton = NewButton("Retrieve groups", OnRetrieveGroups);
		selectAllGroupsButton = NewButton("Select all", OnSelectAllGroups);
		deselectAllGroupsButton = NewButton("Deselect all", OnDeselectAllGroups);
		deleteGroupsButton = NewButton("Delete checked", OnDeleteActiveGroups);
		searchButton = NewButton("&Search", OnSearchButtonClick);
		searchButton.Image = ImageResources.GetSearchImage();
		searchButton.TextImageRelation = TextImageRelation.ImageBeforeText;
		saveEmailsButton = NewButton("Save addresses", OnSaveEmails);
		resetButton = NewButton("Reset", OnResetSearch);
		importButton = NewButton("Import", null);
		crawlButton = NewButton("Crawl", OnCrawlAccounts);
		filterSaveButton = NewButton("Save", null);
		filterExportButton = NewButton("Export", null);

		serverCountLabel = NewLabel();
		groupCountLabel = NewLabel();
		nntpStatusLabel1 = NewLabel();
		nntpStatusLabel4 = NewLabel();
		nntpStatusLabel6 = NewLabel();
		logStatusLabel1 = NewLabel();
		logStatusLabel6 = NewLabel();
		logStatusLabel7 = NewLabel();
		logStatusLabel8 = NewLabel();
		logStatusLabel8.Text = "Please wait...";
		logStatusLabel9 = NewLabel();
		logStatusLabel10 = NewLabel();

		TableLayoutPanel usenet = NewTable(2);
		usenet.Controls.Add(Row(addServerButton, loadServersButton, selectAllServersButton, deselectAllServersButton, deleteServersButton, serverCountLabel), 0, 0);
		usenet.Controls.Add(Row(addGroupButton, retrieveGroupsButton, selectAllGroupsButton, deselectAllGroupsButton, deleteGroupsButton, groupCountLabel), 1, 0);
		usenet.Controls.Add(ServerGrid, 0, 1);
		usenet.Controls.Add(GroupGrid, 1, 1);
		usenet.Controls.Add(Row(searchButton, saveEmailsButton, resetButton, nntpStatusLabel1, nntpStatusLabel4, nntpStatusLabel6, logStatusLabel8), 0, 2);
		usenet.Controls.Add(nntpEmailGrid, 0, 3);
		usenet.SetColumnSpan(usenet.GetControlFromPosition(0, 2), 2);
		usenet.SetColumnSpan(nntpEmailGrid, 2);

		TableLayoutPanel mail = NewTable(1);
		mail.Controls.Add(Row(importButton, crawlButton, logStatusLabel1, logStatusLabel6, logStatusLabel7, logStatusLabel9, logStatusLabel10), 0, 0);
		mail.Controls.Add(accountGrid, 0, 1);
		mail.Controls.Add(accountEmailGrid, 0, 3);

		RadioButton singleThread = new RadioButton();
		singleThread.Text = "One thread";
		singleThread.Checked = true;
		singleThread.Click += OnDisableThreadCount;
		RadioButton threads = new RadioButton();
		threads.Text = "Threads:";
		threads.Click += OnEnableThreadCount;
		optionsThreadCount = new NumericUpDown();
		optionsThreadCount.Minimum = 1;
		optionsThreadCount.Enabled = false;

		TabControl tabs = new TabControl();
		tabs.Dock = DockStyle.Fill;
		tabs.TabPages.Add(NewPage("Usenet", usenet));
		tabs.TabPages.Add(NewPage("Mail accounts", mail));
		tabs.TabPages.Add(NewPage("Options", Row(singleThread, threads, optionsThreadCount)));

		detailStatusLabel1 = new ToolStripStatusLabel();
		detailStatusLabel4 = new ToolStripStatusLabel();
		detailStatusLabel6 = new ToolStripStatusLabel();
		detailStatusLabel7 = new ToolStripStatusLabel();
		historyStatusLabel1 = new ToolStripStatusLabel();
		StatusStrip status = new StatusStrip();
		status.Items.AddRange(new ToolStripItem[] { detailStatusLabel1, detailStatusLabel4, detailStatusLabel6, detailStatusLabel7, historyStatusLabel1 });

		ToolStripMenuItem file = new ToolStripMenuItem("&File");
		file.DropDownItems.AddRange(new ToolStripItem[] { NewItem("&Settings...", ShowSettingsDialog), NewItem("E&xit", ExitApplication) });
		ToolStripMenuItem help = new ToolStripMenuItem("&Help");
		help.DropDownItems.AddRange(new ToolStripItem[] {
			NewItem("&Homepage", OpenHomepage), NewItem("&Support", OpenSupportPage), NewItem("&Website", OpenWebsite),
			NewItem("Check for &updates", CheckForUpdates), NewItem("&License", ShowLicenseDialog), NewItem("&About", ShowAboutDialog) });
		MenuStrip menu = new MenuStrip();
		menu.Items.AddRange(new ToolStripItem[] { file, help });

		Controls.Add(tabs);
		Controls.Add(status);
		Controls.Add(menu);
		MainMenuStrip = menu;
		ClientSize = new Size(900, 640);
		Icon = ImageResources.GetAppIcon();
		StartPosition = FormStartPosition.CenterScreen;
		Text = "E-mail Extractor";
	}

	private static ToolStripMenuItem NewItem(string text, EventHandler click)
	{
		return new ToolStripMenuItem(text, null, click);
	}

	private static Button NewButton(string text, EventHandler click)
	{
		Button button = new Button();
		button.AutoSize = true;
		button.Text = text;
		if (click != null)
			button.Click += click;
		return button;
	}

	private static Label NewLabel()
	{
		Label label = new Label();
		label.AutoSize = true;
		label.Margin = new Padding(6, 9, 6, 0);
		return label;
	}

	private static FlowLayoutPanel Row(params Control[] controls)
	{
		FlowLayoutPanel row = new FlowLayoutPanel();
		row.AutoSize = true;
		row.Dock = DockStyle.Fill;
		row.Controls.AddRange(controls);
		return row;
	}

	/// <summary>Rows: buttons, a grid, buttons, a grid.</summary>
	private static TableLayoutPanel NewTable(int columns)
	{
		TableLayoutPanel table = new TableLayoutPanel();
		table.Dock = DockStyle.Fill;
		table.ColumnCount = columns;
		for (int i = 0; i < columns; i++)
			table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f / columns));
		table.RowCount = 4;
		table.RowStyles.Add(new RowStyle(SizeType.AutoSize));
		table.RowStyles.Add(new RowStyle(SizeType.Percent, 50f));
		table.RowStyles.Add(new RowStyle(SizeType.AutoSize));
		table.RowStyles.Add(new RowStyle(SizeType.Percent, 50f));
		return table;
	}

	private static TabPage NewPage(string text, Control content)
	{
		TabPage page = new TabPage(text);
		page.Controls.Add(content);
		return page;
	}

	/// <summary>A read-only grid bound to source; columns are property and header pairs, an Active property shown as a check box.</summary>
	private static DataGridView NewGrid(BindingSource source, params string[] columns)
	{
		DataGridView grid = new DataGridView();
		grid.AutoGenerateColumns = false;
		grid.AllowUserToAddRows = false;
		grid.AllowUserToDeleteRows = false;
		grid.ReadOnly = true;
		grid.MultiSelect = false;
		grid.RowHeadersVisible = false;
		grid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
		grid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
		grid.Dock = DockStyle.Fill;
		for (int i = 0; i < columns.Length; i += 2)
		{
			DataGridViewColumn column = columns[i] == "Active" ? (DataGridViewColumn)new DataGridViewCheckBoxColumn() : new DataGridViewTextBoxColumn();
			column.DataPropertyName = columns[i];
			column.HeaderText = columns[i + 1];
			if (columns[i] == "Active")
			{
				column.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
				column.Width = 30;
			}
			grid.Columns.Add(column);
		}
		grid.DataSource = source;
		return grid;
	}
}

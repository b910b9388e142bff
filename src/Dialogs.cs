/*
 * The small dialogs of the main window and of the registration, each laid out top to bottom by
 * EditDialog.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

public class EditDialog : Form
{
	public enum DialogMode { Add }

	/// <summary>
	/// Holds every control in the order the Add calls are made, top to bottom; the form sizes
	/// itself around it through AutoSize.
	/// </summary>
	private FlowLayoutPanel panel = new FlowLayoutPanel();

	protected EditDialog(string title)
	{
		Text = title;
		FormBorderStyle = FormBorderStyle.FixedDialog;
		MaximizeBox = false;
		MinimizeBox = false;
		ShowInTaskbar = false;
		StartPosition = FormStartPosition.CenterParent;
		AutoSize = true;
		AutoSizeMode = AutoSizeMode.GrowAndShrink;
		panel.FlowDirection = FlowDirection.TopDown;
		panel.AutoSize = true;
		panel.Padding = new Padding(8);
		Controls.Add(panel);
	}

	protected T Add<T>(T control) where T : Control
	{
		panel.Controls.Add(control);
		return control;
	}

	protected Label AddLabel(string text)
	{
		Label label = Add(new Label());
		label.AutoSize = true;
		// Width 360 makes long text wrap; height 0 leaves the height unlimited.
		label.MaximumSize = new Size(360, 0);
		label.Text = text;
		return label;
	}

	protected TextBox AddTextBox(string text)
	{
		TextBox box = Add(new TextBox());
		box.Width = 300;
		box.Text = text;
		return box;
	}

	protected Button AddButton(string text, DialogResult result)
	{
		Button button = Add(new Button());
		button.Text = text;
		button.DialogResult = result;
		return button;
	}

	/// <summary>An OK button that closes the dialog only when box holds some text.</summary>
	protected void AddOkButton(TextBox box, string refusal)
	{
		// DialogResult.None keeps a click from closing the form; the handler below closes it by
		// setting DialogResult only once the box has text. As AcceptButton it also answers the
		// Enter key.
		AcceptButton = AddButton("OK", DialogResult.None);
		((Button)AcceptButton).Click += delegate
		{
			// Spaces alone count as empty.
			if (box.Text.Trim().Length == 0)
				MessageBox.Show(this, refusal, Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
			else
				DialogResult = DialogResult.OK;
		};
		CancelButton = AddButton("Cancel", DialogResult.Cancel);
	}
}

public sealed class ServerEditDialog : EditDialog
{
	private TextBox host;
	private NumericUpDown port;

	public ServerEditDialog(DialogMode mode) : base("News server")
	{
		AddLabel("Host:");
		host = AddTextBox(string.Empty);
		AddLabel("Port:");
		port = Add(new NumericUpDown());
		// Minimum and Maximum are set before Value: the control's default maximum is 100, so
		// setting 119 first would throw.
		port.Minimum = 1;
		port.Maximum = 65535;
		// 119 is the standard NNTP port.
		port.Value = 119;
		AddOkButton(host, "Please enter the news server's host name.");
	}

	public string GetNewsServer()
	{
		return host.Text.Trim();
	}

	public int GetPort()
	{
		return (int)port.Value;
	}
}

public sealed class GroupEditDialog : EditDialog
{
	private TextBox group;

	/// <summary>
	/// server must not be null, as its name goes into the title.
	/// </summary>
	public GroupEditDialog(DialogMode mode, NntpServerInfo server) : base("News group on " + server.NewsServer)
	{
		AddLabel("Group:");
		group = AddTextBox(string.Empty);
		AddOkButton(group, "Please enter the news group's name.");
	}

	public string GetNewsGroup()
	{
		return group.Text.Trim();
	}
}

public sealed class SettingsDialog : EditDialog
{
	private TextBox domains;

	public SettingsDialog() : base("Settings")
	{
		AddLabel("Excluded domains, one a line:");
		// Shows the current list one entry a line, so the box can be edited and read back through
		// Lines.
		domains = AddTextBox(string.Join(Environment.NewLine, AppConfig.AppContext.ExcludedDomains.ToArray()));
		domains.Multiline = true;
		domains.AcceptsReturn = true;
		domains.Height = 120;
		AcceptButton = AddButton("OK", DialogResult.OK);
		((Button)AcceptButton).Click += delegate
		{
			// The list is rebuilt from the box: blank lines are dropped and entries trimmed, and
			// it is saved at once. Cancel leaves the list as it was, since edits live only in the
			// box until here.
			AppConfig.AppContext.ExcludedDomains.Clear();
			foreach (string line in domains.Lines)
			{
				if (line.Trim().Length > 0)
					AppConfig.AppContext.ExcludedDomains.Add(line.Trim());
			}
			// Writes the whole settings file, servers and accounts included, not only the domains.
			AppConfig.Save();
		};
		CancelButton = AddButton("Cancel", DialogResult.Cancel);
	}
}

public sealed class AboutDialog : EditDialog
{
	public AboutDialog() : base("About")
	{
		AddLabel(Application.ProductName + " " + VersionInfo.GetMajorVersion() + "." + VersionInfo.GetMinorVersion());
		AcceptButton = AddButton("OK", DialogResult.OK);
	}
}

public sealed class LicenseDialog : EditDialog
{
	public LicenseDialog() : base("License")
	{
		// The text is chosen once, when the dialog is built; registering through the button below
		// doesn't change it while this dialog is open.
		AddLabel(ActivationChecker.IsRegistered() ? "This copy is registered." : "This copy is not registered.");
		// DialogResult.None keeps this dialog open after the registration form closes.
		AddButton("Register...", DialogResult.None).Click += delegate
		{
			new RegistrationForm().ShowDialog(this);
		};
		AcceptButton = AddButton("Close", DialogResult.OK);
	}
}

public sealed class VersionAlertWindow : EditDialog
{
	private Label text;
	private LinkLabel link;

	public VersionAlertWindow() : base("New version")
	{
		// Empty until SetUpdateText fills it.
		text = AddLabel(string.Empty);
		link = Add(new LinkLabel());
		link.AutoSize = true;
		link.LinkClicked += delegate
		{
			try
			{
				// The link's own text is the address opened; any failure to start it is ignored
				// and the dialog stays open.
				Process.Start(link.Text);
			}
			catch { }
		};
		AcceptButton = AddButton("OK", DialogResult.OK);
	}

	public void SetUpdateText(string text)
	{
		this.text.Text = text;
	}

	public void SetUpdateUrl(string url)
	{
		link.Text = url;
	}
}

/// <summary>Shows the collected addresses and saves them to a text file, one a line.</summary>
public sealed class AccountListDialog : EditDialog
{
	/// <summary>
	/// Must be set before the dialog is shown: the Load handler and the Save button both read it.
	/// </summary>
	public GroupList<EmailExtractor.EmailEntry> extractedEmails;

	public AccountListDialog() : base("Save addresses")
	{
		ListBox list = Add(new ListBox());
		list.Size = new Size(300, 200);
		Load += delegate
		{
			foreach (EmailExtractor.EmailEntry entry in extractedEmails)
				list.Items.Add(entry.Email);
		};
		AddButton("Save...", DialogResult.None).Click += delegate
		{
			SaveFileDialog dialog = new SaveFileDialog();
			dialog.Filter = "Text files|*.txt";
			if (dialog.ShowDialog(this) == DialogResult.OK)
				File.WriteAllLines(dialog.FileName, extractedEmails.Select(entry => entry.Email));
		};
		CancelButton = AddButton("Close", DialogResult.Cancel);
	}
}

public sealed class ActivationForm : EditDialog
{
	public ActivationForm() : base("Manual activation")
	{
		AddLabel("This computer's hardware can't be identified, so the key can't be activated online. Please ask support to activate it by hand.");
		AcceptButton = AddButton("OK", DialogResult.OK);
	}
}

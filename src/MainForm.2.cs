/*
 * Handles the main window's grid, menu and help events. The mouse-down handlers on EmailGrid,
 * GroupGrid and accountGrid select the clicked row. A left click on the column 0 check box writes
 * the inverse of its value to both the bound entry and the settings object behind it, then calls
 * AppConfig.Save, so each tick is stored at once. Right clicks enable context menu items from the
 * row's check state, and the remove handlers ask for confirmation and then drop the item from both
 * the settings and the ResultStore list behind the grid. CheckForUpdates downloads an XML document
 * and compares its Version element with the running version through IsNewerVersion.
 */
using EmailExtractor;
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Windows.Forms;
using System.Xml;

public sealed partial class MainForm : System.Windows.Forms.Form
{
	/// <summary>
	/// Needs a selected row in both grids. The EmailGrid row supplies the NntpServerInfo whose
	/// groupNames loses the group's mName, and the GroupGrid row is the entry removed from
	/// ResultStore's group list.
	/// </summary>
	private void DeleteSelectedGroup(object sender, EventArgs e)
	{
		if (GroupGrid.SelectedRows.Count > 0 && EmailGrid.SelectedRows.Count > 0)
		{
			if (DialogResult.No == MessageBox.Show(this,"Are you sure you want to remove the selected intem?","Question",MessageBoxButtons.YesNo,MessageBoxIcon.Asterisk))
				return;

			EmailExtractor.NntpEntry nntpEntry = (EmailExtractor.NntpEntry)this.EmailGrid.SelectedRows[0].DataBoundItem;
			EmailExtractor.NntpEntry nntpEntryGroup = (EmailExtractor.NntpEntry)this.GroupGrid.SelectedRows[0].DataBoundItem;
			GroupEntry groupEntry = (GroupEntry)nntpEntryGroup.Tag;
			((NntpServerInfo)nntpEntry.Tag).groupNames.Remove(groupEntry.mName);
			ResultStore.GetGroupEntries().Remove(nntpEntryGroup);

			// Refresh state text views
			this.groupCountLabel.Text = this.GroupGrid.Rows.Count.ToString();

			UpdateUIStates();
		}
	}

	/// <summary>
	/// Sets two flags to true: Active on the grid's NntpEntry and mChecked on the NntpServerInfo in
	/// its Tag. It saves both before ResetCurrentItem redraws the row.
	/// </summary>
	private void EnableSelectedServer(object sender, EventArgs e)
	{
		if (this.EmailGrid.SelectedRows.Count > 0)
		{
			EmailExtractor.NntpEntry nntpEntry = (EmailExtractor.NntpEntry)this.EmailGrid.SelectedRows[0].DataBoundItem;
			nntpEntry.Active = true;

			NntpServerInfo serverInfo = (NntpServerInfo)(nntpEntry.Tag);
			serverInfo.mChecked = true;

			AppConfig.Save();

			this.menuBindingSource.ResetCurrentItem();
			this.UpdateUIStates();
		}
	}

	/// <summary>
	/// Writes false to the same two flags as EnableSelectedServer, then saves and redraws.
	/// </summary>
	private void DisableSelectedServer(object sender, EventArgs e)
	{
		if (this.EmailGrid.SelectedRows.Count > 0)
		{
			EmailExtractor.NntpEntry nntpEntry = (EmailExtractor.NntpEntry)this.EmailGrid.SelectedRows[0].DataBoundItem;
			nntpEntry.Active = false;

			NntpServerInfo serverInfo = (NntpServerInfo)(nntpEntry.Tag);
			serverInfo.mChecked = false;

			AppConfig.Save();

			this.menuBindingSource.ResetCurrentItem();
			this.UpdateUIStates();
		}
	}

	private void RemoveSelectedServer(object sender, EventArgs e)
	{
		if (this.EmailGrid.SelectedRows.Count > 0)
		{
			if (DialogResult.No == MessageBox.Show(this,"Are you sure you want to remove the selected intem?","Question",MessageBoxButtons.YesNo,MessageBoxIcon.Asterisk))
				return;

			EmailExtractor.NntpEntry nntpEntry = (EmailExtractor.NntpEntry)this.EmailGrid.SelectedRows[0].DataBoundItem;
			NntpServerInfo serverInfo = (NntpServerInfo)nntpEntry.Tag;
			// The server is keyed by its addr in mNntpEntryCloudList. The next line separately
			// removes the row's entry from the list ResultStore hands out.
			AppConfig.AppContext.mNntpEntryCloudList.Remove(serverInfo.addr);
			ResultStore.GetServerEntries().Remove(nntpEntry);

			// Refresh state text views
			this.entryCountLabel.Text = this.EmailGrid.Rows.Count.ToString();

			UpdateUIStates();
		}
	}

	private void HandleServerGridMouseDown(object sender,MouseEventArgs e)
	{
		System.Windows.Forms.DataGridView.HitTestInfo testInfo = this.EmailGrid.HitTest(e.X,e.Y);
		if (testInfo.RowIndex != -1)
		{
			System.Windows.Forms.DataGridViewRow row = this.EmailGrid.Rows[testInfo.RowIndex];
			row.Selected = true;

			System.Windows.Forms.DataGridViewCheckBoxCell cell  = (DataGridViewCheckBoxCell)row.Cells[0];
			// value is the check state before this click. For example, a ticked row (true) ends
			// with Active = false and mChecked = false after a left click on its box.
			bool     value = bool.Parse(cell.Value.ToString());

			NntpServerInfo rowServerInfo = (NntpServerInfo)row.Tag;

			// Only a left click on column 0 toggles the row. A left click on another column only
			// selects it.
			if (e.Button==MouseButtons.Left && testInfo.ColumnIndex == 0)
			{
				EmailExtractor.NntpEntry nntpEntry = (EmailExtractor.NntpEntry)row.DataBoundItem;
				nntpEntry.Active = !value;

				NntpServerInfo serverInfo = (NntpServerInfo)(nntpEntry.Tag);
				serverInfo.mChecked = !value;

				this.menuBindingSource.ResetCurrentItem();
				AppConfig.Save();
			}
			else
			{
				if (e.Button == MouseButtons.Right)
				{
					// A ticked server enables only removeNntpMenuItem, and an unticked one enables
					// only checkNntpMenuItem.
					if (value)
					{
						this.checkNntpMenuItem.Enabled = false;
						this.removeNntpMenuItem.Enabled = true;
					}
					else
					{
						this.checkNntpMenuItem.Enabled = true;
						this.removeNntpMenuItem.Enabled = false;
					}

					this.EmailGrid.ContextMenuStrip = nntpContextMenu;
				}
			}	
		}
		else
		{
			// Clicking outside any row detaches the menu, so no context menu opens there.
			this.EmailGrid.ContextMenuStrip = null;
		}

		UpdateUIStates();
	}
	
	/// <summary>
	/// Works like HandleServerGridMouseDown, but on GroupGrid it flips the GroupEntry's mChecked
	/// and uses emailContextMenu. In that menu, deleteEmailMenuItem is enabled for ticked rows and
	/// copyEmailMenuItem for unticked ones.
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

			GroupEntry rowGroupEntry = (GroupEntry)row.Tag;

			if (e.Button==MouseButtons.Left && testInfo.ColumnIndex == 0)
			{
				EmailExtractor.NntpEntry nntpEntry = (EmailExtractor.NntpEntry)row.DataBoundItem;
				nntpEntry.Active = !value;

				GroupEntry groupEntry = (GroupEntry)(nntpEntry.Tag);
				groupEntry.mChecked = !value;

				AppConfig.Save();
				this.emailBindingSource.ResetCurrentItem();
			}
			else
			{
				if (e.Button == MouseButtons.Right)
				{
					if (value)
					{
						this.copyEmailMenuItem.Enabled = false;
						this.deleteEmailMenuItem.Enabled = true;
					}
					else
					{
						this.copyEmailMenuItem.Enabled = true;
						this.deleteEmailMenuItem.Enabled = false;
					}

					this.GroupGrid.ContextMenuStrip = emailContextMenu;
				}
			}	
		}
		else
		{
			this.GroupGrid.ContextMenuStrip = null;
		}

		UpdateUIStates();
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

				UpdateUIStates();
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
	/// to a ResourceStrings.aqr message.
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
			MessageBox.Show(this, ResourceStrings.aqr(-1138354868) + url, ResourceStrings.aqr(-1138354788), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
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
			MessageBox.Show(this, ResourceStrings.aqr(-1138354868) + url, ResourceStrings.aqr(-1138354788), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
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
			MessageBox.Show(this, ResourceStrings.aqr(-1138354868) + url, ResourceStrings.aqr(-1138354788), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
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
								int major = int.Parse(nodeVersion.GetAttribute("Major").ToString());
								int minor = int.Parse(nodeVersion.GetAttribute("Minor").ToString());
								
								XmlElement nodeText = (XmlElement)doc.SelectSingleNode("//Text");
								string text = nodeText.InnerText;

								XmlElement nodeUrl = (XmlElement)doc.SelectSingleNode("//Url");
								string urlDownload = nodeUrl.InnerText;
								if (!IsNewerVersion(major,minor))
								{
									MessageBox.Show(this,errorMsg,"Question",MessageBoxButtons.OK,MessageBoxIcon.Asterisk);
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

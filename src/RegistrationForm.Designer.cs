using System;
using System.Diagnostics;
using System.Windows.Forms;

public sealed class RegistrationForm : Form
{
	/// <summary>
	/// Required designer variable.
	/// </summary>
	private System.ComponentModel.IContainer components = null;

	private Label label1;
	private Button btnCancel;
	private LinkLabel linkShopURL;
	private Label label4;
	private GroupBox grpRegistering;
	private TextBox txtDefaultKey;
	private Button btnAvtive;
	private Label label5;
	private TextBox txtUserID;
	private Label label3;
	private Label label2;
	private TextBox txtKey1;
	private Label label6;
	private TextBox txtKey2;

	public RegistrationForm()
	{
		InitializeComponent();
		SetupTexts();
	}

	private void SetupTexts()
	{
		this.Text = "Registration";
		linkShopURL.Text = CounterService.ShopUrl;
	}

	private void Cancel_Click(object sender, EventArgs e)
	{
		Close();
	}

	private void linkShopURL_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
	{
		try
		{
			Process.Start(CounterService.ShopUrl);
		}
		catch { }
	}

	private void btnAvtive_Click(object sender, EventArgs e)
	{
		string userId = txtUserID.Text.Trim();
		if (userId.Length == 0)
		{
			MessageBox.Show(this, "Please enter your email address.", "Activation", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
			return;
		}

		string key = txtKey1.Text.Trim() + txtKey2.Text.Trim() + txtDefaultKey.Text.Trim();
		if (key.Length != 12)
		{
			MessageBox.Show(this, "Please enter the full activation key.", "Activation", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
			return;
		}

		if (ActivationChecker.IsValidKey(userId, key))
		{
			ActivationChecker.SaveKey(userId, key);
			MessageBox.Show(this, "Thank you! The program has been activated.", "Activation", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
			Close();
			return;
		}

		if (ActivationChecker.NeedsManualActivation(userId, key))
		{
			ActivationForm activationForm = new ActivationForm();
			activationForm.ShowDialog(this);
			return;
		}

		if (ActivationChecker.IsOnlineKey(userId, key))
		{
			try
			{
				string machineId = ActivationChecker.GetMachineId();
				string url = string.Format(CounterService.ActivationUrlFormat, EmailParsing.UrlEncode(userId), key, machineId);
				string response = EmailParsing.DownloadString(url);

				if (response.Contains("SUCCESS"))
				{
					ActivationChecker.SaveKey(userId, key);
					ActivationChecker.MarkActivated();
					MessageBox.Show(this, "Thank you! The program has been activated.", "Activation", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				}
				else if (response.Contains("USED"))
				{
					MessageBox.Show(this, "This activation key has already been used.", "Activation", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				}
				else
				{
					MessageBox.Show(this, "The activation key is not valid.", "Activation", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				}
			}
			catch
			{
				MessageBox.Show(this, "Could not connect to the activation server.", "Activation", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
			}
			Close();
			return;
		}

		MessageBox.Show(this, "The activation key is not valid.", "Activation", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
	}

	private void FrmInputForKey_Load(object sender, EventArgs e)
	{
		Icon = ImageResources.GetAppIcon();
		this.Height = 260;
		this.Width = 401;
	}

	/// <summary>
	/// Clean up any resources being used.
	/// </summary>
	protected override void Dispose(bool disposing)
	{
		if (disposing && (components != null))
		{
			components.Dispose();
		}
		base.Dispose(disposing);
	}

	#region Windows Form Designer generated code
	/// <summary>
	/// Required method for Designer support - do not modify
	/// the contents of this method with the code editor.
	/// </summary>
	private void InitializeComponent()
	{
		System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RegistrationForm));
		this.label1 = new System.Windows.Forms.Label();
		this.btnCancel = new System.Windows.Forms.Button();
		this.linkShopURL = new System.Windows.Forms.LinkLabel();
		this.label4 = new System.Windows.Forms.Label();
		this.grpRegistering = new System.Windows.Forms.GroupBox();
		this.txtDefaultKey = new System.Windows.Forms.TextBox();
		this.btnAvtive = new System.Windows.Forms.Button();
		this.label5 = new System.Windows.Forms.Label();
		this.txtUserID = new System.Windows.Forms.TextBox();
		this.label3 = new System.Windows.Forms.Label();
		this.label2 = new System.Windows.Forms.Label();
		this.txtKey1 = new System.Windows.Forms.TextBox();
		this.label6 = new System.Windows.Forms.Label();
		this.txtKey2 = new System.Windows.Forms.TextBox();
		this.grpRegistering.SuspendLayout();
		this.SuspendLayout();
		// 
		// label1
		// 
		this.label1.Location = new System.Drawing.Point(11, 14);
		this.label1.Name = "label1";
		this.label1.Size = new System.Drawing.Size(370, 59);
		this.label1.TabIndex = 0;
		this.label1.Text = ((string)(resources.GetObject("label1.Text")));
		// 
		// btnCancel
		// 
		this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
		this.btnCancel.Location = new System.Drawing.Point(306, 201);
		this.btnCancel.Name = "btnCancel";
		this.btnCancel.Size = new System.Drawing.Size(75, 23);
		this.btnCancel.TabIndex = 2;
		this.btnCancel.Text = "Purchase";
		this.btnCancel.UseVisualStyleBackColor = true;
		this.btnCancel.Click += new System.EventHandler(this.Cancel_Click);
		// 
		// linkShopURL
		// 
		this.linkShopURL.AutoSize = true;
		this.linkShopURL.Location = new System.Drawing.Point(11, 191);
		this.linkShopURL.Name = "linkShopURL";
		this.linkShopURL.Size = new System.Drawing.Size(260, 13);
		this.linkShopURL.TabIndex = 6;
		this.linkShopURL.TabStop = true;
		this.linkShopURL.Text = "http://www.shop.example/Items/Details";
		this.linkShopURL.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkShopURL_LinkClicked);
		// 
		// label4
		// 
		this.label4.Location = new System.Drawing.Point(11, 172);
		this.label4.Name = "label4";
		this.label4.Size = new System.Drawing.Size(319, 14);
		this.label4.TabIndex = 7;
		this.label4.Text = "You can purchase Activation Key on Example Store";
		// 
		// grpRegistering
		// 
		this.grpRegistering.Controls.Add(this.txtDefaultKey);
		this.grpRegistering.Controls.Add(this.btnAvtive);
		this.grpRegistering.Controls.Add(this.label5);
		this.grpRegistering.Controls.Add(this.txtUserID);
		this.grpRegistering.Controls.Add(this.label3);
		this.grpRegistering.Controls.Add(this.label2);
		this.grpRegistering.Controls.Add(this.txtKey1);
		this.grpRegistering.Controls.Add(this.label6);
		this.grpRegistering.Controls.Add(this.txtKey2);
		this.grpRegistering.Location = new System.Drawing.Point(14, 76);
		this.grpRegistering.Name = "grpRegistering";
		this.grpRegistering.Size = new System.Drawing.Size(367, 83);
		this.grpRegistering.TabIndex = 16;
		this.grpRegistering.TabStop = false;
		// 
		// txtDefaultKey
		// 
		this.txtDefaultKey.Location = new System.Drawing.Point(225, 51);
		this.txtDefaultKey.MaxLength = 4;
		this.txtDefaultKey.Name = "txtDefaultKey";
		this.txtDefaultKey.Size = new System.Drawing.Size(43, 20);
		this.txtDefaultKey.TabIndex = 5;
		// 
		// btnAvtive
		// 
		this.btnAvtive.Location = new System.Drawing.Point(280, 49);
		this.btnAvtive.Name = "btnAvtive";
		this.btnAvtive.Size = new System.Drawing.Size(75, 23);
		this.btnAvtive.TabIndex = 14;
		this.btnAvtive.Text = "Avtivate";
		this.btnAvtive.UseVisualStyleBackColor = true;
		this.btnAvtive.Click += new System.EventHandler(this.btnAvtive_Click);
		// 
		// label5
		// 
		this.label5.AutoSize = true;
		this.label5.Location = new System.Drawing.Point(38, 22);
		this.label5.Name = "label5";
		this.label5.Size = new System.Drawing.Size(61, 13);
		this.label5.TabIndex = 1;
		this.label5.Text = "User Email:";
		// 
		// txtUserID
		// 
		this.txtUserID.Location = new System.Drawing.Point(105, 19);
		this.txtUserID.Name = "txtUserID";
		this.txtUserID.Size = new System.Drawing.Size(250, 20);
		this.txtUserID.TabIndex = 2;
		// 
		// label3
		// 
		this.label3.AutoSize = true;
		this.label3.Location = new System.Drawing.Point(6, 54);
		this.label3.Name = "label3";
		this.label3.Size = new System.Drawing.Size(93, 13);
		this.label3.TabIndex = 3;
		this.label3.Text = "Activation Key:";
		// 
		// label2
		// 
		this.label2.AutoSize = true;
		this.label2.Location = new System.Drawing.Point(209, 50);
		this.label2.Name = "label2";
		this.label2.Size = new System.Drawing.Size(13, 13);
		this.label2.TabIndex = 8;
		this.label2.Text = "-";
		// 
		// txtKey1
		// 
		this.txtKey1.Location = new System.Drawing.Point(105, 51);
		this.txtKey1.MaxLength = 4;
		this.txtKey1.Name = "txtKey1";
		this.txtKey1.Size = new System.Drawing.Size(43, 20);
		this.txtKey1.TabIndex = 3;
		// 
		// label6
		// 
		this.label6.AutoSize = true;
		this.label6.Location = new System.Drawing.Point(150, 50);
		this.label6.Name = "label6";
		this.label6.Size = new System.Drawing.Size(13, 13);
		this.label6.TabIndex = 7;
		this.label6.Text = "-";
		// 
		// txtKey2
		// 
		this.txtKey2.Location = new System.Drawing.Point(164, 51);
		this.txtKey2.MaxLength = 4;
		this.txtKey2.Name = "txtKey2";
		this.txtKey2.Size = new System.Drawing.Size(43, 20);
		this.txtKey2.TabIndex = 4;
		// 
		// FrmInputForKey
		// 
		this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
		this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		this.CancelButton = this.btnCancel;
		this.ClientSize = new System.Drawing.Size(395, 236);
		this.Controls.Add(this.grpRegistering);
		this.Controls.Add(this.label4);
		this.Controls.Add(this.linkShopURL);
		this.Controls.Add(this.btnCancel);
		this.Controls.Add(this.label1);
		this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
		this.MaximizeBox = false;
		this.MinimizeBox = false;
		this.Name = "FrmInputForKey";
		this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
		this.Text = "Email Extractor 3 Professional Popup Enjoyer Ultimate Licensing System";
		this.Load += new System.EventHandler(this.FrmInputForKey_Load);
		this.grpRegistering.ResumeLayout(false);
		this.grpRegistering.PerformLayout();
		this.ResumeLayout(false);
		this.PerformLayout();

	}
	#endregion
}

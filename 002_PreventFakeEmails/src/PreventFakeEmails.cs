/*
 * Keeps a tray window that lists POP3 accounts and a trusted-sender list, and on a timer or on
 * request runs a background check of every mailbox. The check logs in to each server and downloads
 * each message to a scratch file. A message counts as anonymous when no mail server of the
 * sender's domain, found by MX lookup, shows up in its Received headers and the sender is not
 * trusted; such a message is copied to a folder named after the account and then deleted on the
 * server. Results collect in four parallel arrays of lists, indexed like the account rows, and go
 * to the log file and result box after all mailboxes, with countries from a GeoIP file. Only one
 * worker thread runs at a time, guarded by threadSecond, and it changes controls through Invoke.
 */
using System;
using System.Security;
using System.Security.Cryptography;
using System.Threading;
using System.Net;
using System.Net.Sockets;
using System.IO;
using System.Text;
using System.Collections;
using System.Globalization;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using System.Timers;
using Microsoft.Win32;
using System.Runtime.InteropServices;
using System.Collections.Generic;

using DNSLookup;

namespace PreventFakeEmails
{
	public class PreventFakeEmails : System.Windows.Forms.Form
	{
		/// <summary>
		/// One list per account row, filled during a check: each entry is the comma-joined,
		/// comma-terminated addresses of the sender's mail servers for a message judged anonymous,
		/// at the same position as its sender in arraysAnonymousEmail.
		/// </summary>
		private System.Collections.ArrayList[] arraysAnonymousEmailCountry;
		/// <summary>
		/// Same as arraysAnonymousEmailCountry, for messages judged normal; positions match
		/// arraysNormalEmail.
		/// </summary>
		private System.Collections.ArrayList[] arraysNormalEmailCountry;
		/// <summary>
		/// Sender addresses of messages judged anonymous, one list per account row; the arrays are
		/// rebuilt at the start of each check, so row order must stay fixed while a check runs.
		/// </summary>
		private System.Collections.ArrayList[] arraysAnonymousEmail;
		/// <summary>
		/// Sender addresses of messages judged normal, one list per account row.
		/// </summary>
		private System.Collections.ArrayList[] arraysNormalEmail;
		//
		private string fileTrustedSenders;
		/// <summary>
		/// Account file: the first line is the base64 of the RSA public key XML, each later line
		/// the base64 of one RSA-encrypted account record.
		/// </summary>
		private string fileMailAccounts;
		/// <summary>
		/// Check summaries are appended here in ASCII, so the file grows across runs until it is
		/// deleted from the window.
		/// </summary>
		private string fileLog;
		private string fileGeoIPDataBase;
		/// <summary>
		/// Scratch file for the message being classified: each download overwrites it and it is
		/// deleted after classification, so only one message is on disk at a time.
		/// </summary>
		private string fileIsSpamCurrentLetter;
		/// <summary>
		/// RSA key size in bits. With the PKCS#1 v1.5 padding chosen by Encrypt(..., false), a
		/// 1024-bit key takes at most 117 bytes per block, so a longer account record cannot be
		/// encrypted.
		/// </summary>
		private int intEncryptDecryptKeySizeOnRSA;
		/// <summary>
		/// Name of the key container that holds the RSA key pair for the account file; later runs
		/// by the same user find the same pair under this name.
		/// </summary>
		private string keyContainerMailAccounts;
		//
		private System.Threading.Thread threadSecond;
		/// <summary>
		/// Resting tray icon, put back after each run; the next two alternate while a run is in
		/// progress.
		/// </summary>
		private System.Drawing.Icon iconSystemTrayAni0;
		private System.Drawing.Icon iconSystemTrayAni1;
		private System.Drawing.Icon iconSystemTrayAni2;
		/// <summary>
		/// Which frame comes next: false shows frame 1, true frame 2.
		/// </summary>
		bool flagSystemTrayAni;
		//
		private bool flagIsWindowIsOnTheTop;
		/// <summary>
		/// Account rows: column 0 the email address, also the folder for saved messages; 1 the user
		/// name; 2 a fixed mask; 3 the POP3 server. The password lives only in the row's Tag.
		/// </summary>
		private ExtendedControls.ListViewExtended listViewExtended;
		private System.Windows.Forms.Button buttonCheckNow;
		private System.Windows.Forms.Button buttonAddAccount;
		private System.Windows.Forms.Button buttonDeleteAccount;
		private System.Windows.Forms.NotifyIcon notifyIcon;
		private ExtendedControls.TextBoxExtended textBoxResult;
		private System.Windows.Forms.Button buttonDeleteSavedAnonymousLetters;
		private System.Windows.Forms.Button buttonDeleteLogFile;
		/// <summary>
		/// Check interval in minutes, 1 to 1440 with 15 as default; its value sets timerRefresh.
		/// </summary>
		private System.Windows.Forms.NumericUpDown numericUpDown;
		private System.Windows.Forms.Label labelCheckInterval;
		/// <summary>
		/// Trusted senders; its items match the trusted-senders file after each load or save.
		/// </summary>
		private System.Windows.Forms.ComboBox comboBoxTrustedSenders;
		private System.Windows.Forms.Label labelTrustedSenders;
		private System.Windows.Forms.Button buttonAddTrustedSendersToFile;
		private System.Windows.Forms.ProgressBar progressBar;
		/// <summary>
		/// Ticks every 500 ms on the window's thread, as its SynchronizingObject is the form, to
		/// swap the tray frames.
		/// </summary>
		private System.Timers.Timer timerSystemTrayAnimation;
		/// <summary>
		/// Calls buttonCheckNow_ThreadTimer_Tick on the window's thread once per check interval.
		/// </summary>
		private System.Timers.Timer timerRefresh;
		private System.Windows.Forms.Button buttonAbout;
		private System.Windows.Forms.ToolTip toolTip;
		private System.Windows.Forms.Button buttonWebSite;
		private System.Windows.Forms.Button buttonSaveAccounts;
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Sets file names and key settings, loads the tray frames, starts minimized outside the
		/// taskbar and arms the refresh timer; the first load and check wait for the Load event.
		/// </summary>
		public PreventFakeEmails()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			arraysAnonymousEmailCountry=null;
			arraysNormalEmailCountry=null;
			arraysAnonymousEmail=null;
			arraysNormalEmail=null;

			fileTrustedSenders="Trusted Senders.ini";
			fileMailAccounts="Mail Accounts.ini";
			fileLog="Log.txt";
			fileGeoIPDataBase="GeoIP.dat";
			fileIsSpamCurrentLetter="IsSpamCurrentLetter.txt";
			intEncryptDecryptKeySizeOnRSA=1024;
			keyContainerMailAccounts="Prevent Fake Emails Mail Accounts";
			
			threadSecond=null;
			// Each icon load is wrapped on its own, so a missing frame leaves that field null and
			// the tray animation simply does not run.
			try
			{
				iconSystemTrayAni0=this.notifyIcon.Icon;
			}
			catch
			{
				iconSystemTrayAni0=null;
			}
			try
			{
				// Loaded as a manifest resource found by the namespace of PreventFakeEmails plus
				// this name.
				iconSystemTrayAni1 = new System.Drawing.Icon(typeof(PreventFakeEmails), "SystemTrayAnimation1.ico");
			}
			catch
			{
				iconSystemTrayAni1=null;
			}
			try
			{
				iconSystemTrayAni2 = new System.Drawing.Icon(typeof(PreventFakeEmails), "SystemTrayAnimation2.ico");
			}
			catch
			{
				iconSystemTrayAni2=null;
			}
			flagSystemTrayAni=false;
			
			flagIsWindowIsOnTheTop=false;
			// Minimized and kept off the taskbar, the program lives in the tray until its icon is
			// clicked.
			this.WindowState=System.Windows.Forms.FormWindowState.Minimized;
			this.ShowInTaskbar=false;
			
			// Started once the window and its controls exist, so that the start thread never creates them.
			this.Load += new System.EventHandler(this.LoadAndInitAtTheBegginingOfTheProgram_Load);

			// Minutes to milliseconds: the default 15 gives 900000, the designer's value; the
			// maximum 1440 gives 86400000, well inside an int.
			timerRefresh.Interval=(int)this.numericUpDown.Value*60000;
			// The timer's Elapsed handler runs on the window's thread through its
			// SynchronizingObject, and a tick while the startup run is alive finds threadSecond
			// set and does nothing.
			timerRefresh.Start();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Disposes the designer container, which holds the tray icon, tooltip and list view
			// passed to it in InitializeComponent.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(PreventFakeEmails));
			this.listViewExtended = new ExtendedControls.ListViewExtended(this.components);
			this.buttonCheckNow = new System.Windows.Forms.Button();
			this.buttonDeleteSavedAnonymousLetters = new System.Windows.Forms.Button();
			this.buttonDeleteLogFile = new System.Windows.Forms.Button();
			this.numericUpDown = new System.Windows.Forms.NumericUpDown();
			this.labelCheckInterval = new System.Windows.Forms.Label();
			this.buttonAddAccount = new System.Windows.Forms.Button();
			this.buttonDeleteAccount = new System.Windows.Forms.Button();
			this.notifyIcon = new System.Windows.Forms.NotifyIcon(this.components);
			this.textBoxResult = new ExtendedControls.TextBoxExtended();
			this.comboBoxTrustedSenders = new System.Windows.Forms.ComboBox();
			this.labelTrustedSenders = new System.Windows.Forms.Label();
			this.buttonAddTrustedSendersToFile = new System.Windows.Forms.Button();
			this.progressBar = new System.Windows.Forms.ProgressBar();
			this.timerSystemTrayAnimation = new System.Timers.Timer();
			this.timerRefresh = new System.Timers.Timer();
			this.buttonAbout = new System.Windows.Forms.Button();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.buttonWebSite = new System.Windows.Forms.Button();
			this.buttonSaveAccounts = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.timerSystemTrayAnimation)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.timerRefresh)).BeginInit();
			this.SuspendLayout();
			// 
			// listViewExtended
			// 
			this.listViewExtended.Dock = System.Windows.Forms.DockStyle.Top;
			this.listViewExtended.FullRowSelect = true;
			this.listViewExtended.Location = new System.Drawing.Point(0, 0);
			this.listViewExtended.Name = "listViewExtended";
			this.listViewExtended.Size = new System.Drawing.Size(336, 136);
			this.listViewExtended.TabIndex = 0;
			this.toolTip.SetToolTip(this.listViewExtended, "This is Info for All Your Check Email Accounts");
			this.listViewExtended.View = System.Windows.Forms.View.Details;
			// 
			// buttonCheckNow
			// 
			this.buttonCheckNow.Anchor = System.Windows.Forms.AnchorStyles.Top;
			this.buttonCheckNow.Location = new System.Drawing.Point(52, 214);
			this.buttonCheckNow.Name = "buttonCheckNow";
			this.buttonCheckNow.Size = new System.Drawing.Size(232, 33);
			this.buttonCheckNow.TabIndex = 7;
			this.buttonCheckNow.Text = "Check Now";
			this.toolTip.SetToolTip(this.buttonCheckNow, "Check Now All Email Accounts for Anonymous Letters");
			this.buttonCheckNow.Click += new System.EventHandler(this.buttonCheckNow_Click);
			// 
			// buttonDeleteSavedAnonymousLetters
			// 
			this.buttonDeleteSavedAnonymousLetters.Anchor = System.Windows.Forms.AnchorStyles.Top;
			this.buttonDeleteSavedAnonymousLetters.Location = new System.Drawing.Point(108, 287);
			this.buttonDeleteSavedAnonymousLetters.Name = "buttonDeleteSavedAnonymousLetters";
			this.buttonDeleteSavedAnonymousLetters.Size = new System.Drawing.Size(112, 33);
			this.buttonDeleteSavedAnonymousLetters.TabIndex = 11;
			this.buttonDeleteSavedAnonymousLetters.Text = "Delete Saved Anonymous Letters";
			this.toolTip.SetToolTip(this.buttonDeleteSavedAnonymousLetters, "Delete Saved (Archives0 Anonymous Letters");
			this.buttonDeleteSavedAnonymousLetters.Click += new System.EventHandler(this.buttonDeleteSavedAnonymousLetters_Click);
			// 
			// buttonDeleteLogFile
			// 
			this.buttonDeleteLogFile.Anchor = System.Windows.Forms.AnchorStyles.Top;
			this.buttonDeleteLogFile.Location = new System.Drawing.Point(116, 262);
			this.buttonDeleteLogFile.Name = "buttonDeleteLogFile";
			this.buttonDeleteLogFile.Size = new System.Drawing.Size(96, 24);
			this.buttonDeleteLogFile.TabIndex = 10;
			this.buttonDeleteLogFile.Text = "Delete l.og File";
			this.toolTip.SetToolTip(this.buttonDeleteLogFile, "Delete Log File");
			this.buttonDeleteLogFile.Click += new System.EventHandler(this.buttonDeleteLogFile_Click);
			// 
			// numericUpDown
			// 
			this.numericUpDown.Anchor = System.Windows.Forms.AnchorStyles.Top;
			this.numericUpDown.Location = new System.Drawing.Point(44, 300);
			this.numericUpDown.Maximum = new System.Decimal(new int[] {
																		  1440,
																		  0,
																		  0,
																		  0});
			this.numericUpDown.Minimum = new System.Decimal(new int[] {
																		  1,
																		  0,
																		  0,
																		  0});
			this.numericUpDown.Name = "numericUpDown";
			this.numericUpDown.Size = new System.Drawing.Size(40, 20);
			this.numericUpDown.TabIndex = 9;
			this.toolTip.SetToolTip(this.numericUpDown, "Check Interval in Minutes");
			this.numericUpDown.Value = new System.Decimal(new int[] {
																		15,
																		0,
																		0,
																		0});
			this.numericUpDown.ValueChanged += new System.EventHandler(this.numericUpDown_ValueChanged);
			// 
			// labelCheckInterval
			// 
			this.labelCheckInterval.Anchor = System.Windows.Forms.AnchorStyles.Top;
			this.labelCheckInterval.Location = new System.Drawing.Point(44, 260);
			this.labelCheckInterval.Name = "labelCheckInterval";
			this.labelCheckInterval.Size = new System.Drawing.Size(50, 40);
			this.labelCheckInterval.TabIndex = 8;
			this.labelCheckInterval.Text = "Check Interval [Min.]:";
			this.toolTip.SetToolTip(this.labelCheckInterval, "Check Interval in Minutes");
			// 
			// buttonAddAccount
			// 
			this.buttonAddAccount.Location = new System.Drawing.Point(2, 144);
			this.buttonAddAccount.Name = "buttonAddAccount";
			this.buttonAddAccount.Size = new System.Drawing.Size(96, 24);
			this.buttonAddAccount.TabIndex = 1;
			this.buttonAddAccount.Text = "Add Account";
			this.toolTip.SetToolTip(this.buttonAddAccount, "Add Email Acount");
			this.buttonAddAccount.Click += new System.EventHandler(this.buttonAddAccount_Click);
			// 
			// buttonDeleteAccount
			// 
			this.buttonDeleteAccount.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonDeleteAccount.Location = new System.Drawing.Point(120, 144);
			this.buttonDeleteAccount.Name = "buttonDeleteAccount";
			this.buttonDeleteAccount.Size = new System.Drawing.Size(96, 24);
			this.buttonDeleteAccount.TabIndex = 2;
			this.buttonDeleteAccount.Text = "Delete Account";
			this.toolTip.SetToolTip(this.buttonDeleteAccount, "Delete Email Account");
			this.buttonDeleteAccount.Click += new System.EventHandler(this.buttonDeleteAccount_Click);
			// 
			// notifyIcon
			// 
			this.notifyIcon.Icon = ((System.Drawing.Icon)(resources.GetObject("notifyIcon.Icon")));
			this.notifyIcon.Text = "Prevent Fake Emails v1.0";
			this.notifyIcon.Visible = true;
			this.notifyIcon.Click += new System.EventHandler(this.notifyIcon_Click);
			// 
			// textBoxResult
			// 
			this.textBoxResult.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.textBoxResult.Location = new System.Drawing.Point(0, 328);
			this.textBoxResult.Multiline = true;
			this.textBoxResult.Name = "textBoxResult";
			this.textBoxResult.ReadOnly = true;
			this.textBoxResult.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.textBoxResult.Size = new System.Drawing.Size(336, 133);
			this.textBoxResult.TabIndex = 14;
			this.textBoxResult.Text = "";
			this.toolTip.SetToolTip(this.textBoxResult, "View Detailed Report for Every Session");
			// 
			// comboBoxTrustedSenders
			// 
			this.comboBoxTrustedSenders.Anchor = System.Windows.Forms.AnchorStyles.Top;
			this.comboBoxTrustedSenders.Location = new System.Drawing.Point(84, 181);
			this.comboBoxTrustedSenders.Name = "comboBoxTrustedSenders";
			this.comboBoxTrustedSenders.Size = new System.Drawing.Size(184, 21);
			this.comboBoxTrustedSenders.TabIndex = 5;
			this.toolTip.SetToolTip(this.comboBoxTrustedSenders, "Tusted Senders Lists");
			// 
			// labelTrustedSenders
			// 
			this.labelTrustedSenders.Anchor = System.Windows.Forms.AnchorStyles.Top;
			this.labelTrustedSenders.Location = new System.Drawing.Point(34, 177);
			this.labelTrustedSenders.Name = "labelTrustedSenders";
			this.labelTrustedSenders.Size = new System.Drawing.Size(50, 32);
			this.labelTrustedSenders.TabIndex = 4;
			this.labelTrustedSenders.Text = "Trusted Senders:";
			this.toolTip.SetToolTip(this.labelTrustedSenders, "Tusted Senders Lists");
			// 
			// buttonAddTrustedSendersToFile
			// 
			this.buttonAddTrustedSendersToFile.Anchor = System.Windows.Forms.AnchorStyles.Top;
			this.buttonAddTrustedSendersToFile.Location = new System.Drawing.Point(270, 182);
			this.buttonAddTrustedSendersToFile.Name = "buttonAddTrustedSendersToFile";
			this.buttonAddTrustedSendersToFile.Size = new System.Drawing.Size(32, 19);
			this.buttonAddTrustedSendersToFile.TabIndex = 6;
			this.buttonAddTrustedSendersToFile.Text = "Add";
			this.toolTip.SetToolTip(this.buttonAddTrustedSendersToFile, "Add Sender to Your Tusted Senders Lists");
			this.buttonAddTrustedSendersToFile.Click += new System.EventHandler(this.buttonAddTrustedSendersToFile_Click);
			// 
			// progressBar
			// 
			this.progressBar.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.progressBar.Location = new System.Drawing.Point(0, 462);
			this.progressBar.Name = "progressBar";
			this.progressBar.Size = new System.Drawing.Size(336, 16);
			this.progressBar.TabIndex = 15;
			this.toolTip.SetToolTip(this.progressBar, "View Progress of the Current Session");
			// 
			// timerSystemTrayAnimation
			// 
			this.timerSystemTrayAnimation.Interval = 500;
			this.timerSystemTrayAnimation.SynchronizingObject = this;
			this.timerSystemTrayAnimation.Elapsed += new System.Timers.ElapsedEventHandler(this.SystemTrayAnimation_ThreadTimer_Tick);
			// 
			// timerRefresh
			// 
			this.timerRefresh.Interval = 900000;
			this.timerRefresh.SynchronizingObject = this;
			this.timerRefresh.Elapsed += new System.Timers.ElapsedEventHandler(this.buttonCheckNow_ThreadTimer_Tick);
			// 
			// buttonAbout
			// 
			this.buttonAbout.Anchor = System.Windows.Forms.AnchorStyles.Top;
			this.buttonAbout.Location = new System.Drawing.Point(244, 254);
			this.buttonAbout.Name = "buttonAbout";
			this.buttonAbout.Size = new System.Drawing.Size(48, 32);
			this.buttonAbout.TabIndex = 12;
			this.buttonAbout.Text = "About";
			this.toolTip.SetToolTip(this.buttonAbout, "This is Info About Description of the Program");
			this.buttonAbout.Click += new System.EventHandler(this.buttonAbout_Click);
			// 
			// buttonWebSite
			// 
			this.buttonWebSite.Anchor = System.Windows.Forms.AnchorStyles.Top;
			this.buttonWebSite.Location = new System.Drawing.Point(244, 287);
			this.buttonWebSite.Name = "buttonWebSite";
			this.buttonWebSite.Size = new System.Drawing.Size(48, 33);
			this.buttonWebSite.TabIndex = 13;
			this.buttonWebSite.Text = "Web Site";
			this.toolTip.SetToolTip(this.buttonWebSite, "Go to Official Web Site of the Program and Buy Respective Licenses");
			this.buttonWebSite.Click += new System.EventHandler(this.buttonWebSite_Click);
			// 
			// buttonSaveAccounts
			// 
			this.buttonSaveAccounts.Anchor = System.Windows.Forms.AnchorStyles.Top;
			this.buttonSaveAccounts.Location = new System.Drawing.Point(239, 144);
			this.buttonSaveAccounts.Name = "buttonSaveAccounts";
			this.buttonSaveAccounts.Size = new System.Drawing.Size(96, 24);
			this.buttonSaveAccounts.TabIndex = 3;
			this.buttonSaveAccounts.Text = "Save Accounts";
			this.toolTip.SetToolTip(this.buttonSaveAccounts, "Add Email Acount");
			this.buttonSaveAccounts.Click += new System.EventHandler(this.buttonSaveAccounts_Click);
			// 
			// PreventFakeEmails
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(336, 478);
			this.Controls.Add(this.buttonSaveAccounts);
			this.Controls.Add(this.buttonWebSite);
			this.Controls.Add(this.listViewExtended);
			this.Controls.Add(this.buttonAbout);
			this.Controls.Add(this.progressBar);
			this.Controls.Add(this.buttonAddTrustedSendersToFile);
			this.Controls.Add(this.labelTrustedSenders);
			this.Controls.Add(this.comboBoxTrustedSenders);
			this.Controls.Add(this.textBoxResult);
			this.Controls.Add(this.buttonDeleteAccount);
			this.Controls.Add(this.buttonAddAccount);
			this.Controls.Add(this.labelCheckInterval);
			this.Controls.Add(this.numericUpDown);
			this.Controls.Add(this.buttonDeleteLogFile);
			this.Controls.Add(this.buttonDeleteSavedAnonymousLetters);
			this.Controls.Add(this.buttonCheckNow);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "PreventFakeEmails";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Prevent Fake Emails v1.0 - automatic delete anonymous (spam, virus) messages in " +
				"your mailboxes. 95% of all anonymous (spam, viruses, etc.) emails will be delete" +
				"d and saved in safe place automaticaly. Unlimited number of checking mailboxes (" +
				"email accounts). Determine from which country you receive each email (normal and" +
				" anonymous)";
			this.WindowState = System.Windows.Forms.FormWindowState.Minimized;
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.timerSystemTrayAnimation)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.timerRefresh)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		// The main entry point for the application.
		[STAThread]
		static void Main() 
		{
			// Runs the form's message loop on this STA thread until the form closes.
			Application.Run(new PreventFakeEmails ());
		}

		/// <summary>
		/// Hooked in the constructor; hands off to LoadAndInitAtTheBegginingOfTheProgram, which
		/// moves the work off the window's thread.
		/// </summary>
		private void LoadAndInitAtTheBegginingOfTheProgram_Load(object sender, System.EventArgs e)
		{
			// Once: Mono loads the form again each time it makes its window anew.
			this.Load -= new System.EventHandler(this.LoadAndInitAtTheBegginingOfTheProgram_Load);
			LoadAndInitAtTheBegginingOfTheProgram();
		}

		/// <summary>
		/// Clears the result box and starts the startup thread unless another run is still alive,
		/// in which case nothing is loaded.
		/// </summary>
		private void LoadAndInitAtTheBegginingOfTheProgram()
		{
			textBoxResult.Text="";
			if(threadSecond==null || threadSecond.IsAlive==false)
			{
				try
				{
					threadSecond=new Thread(new ThreadStart(LoadAndInitAtTheBegginingOfTheProgram_ThreadProc));
					threadSecond.Start();
				}
				catch
				{
					// Creating or starting the thread failed: the user is told, the slot is freed
					// for the next tick and a collection is forced.
					MessageBox.Show("Please restart the application. If problem still persist download and run program again", "Error is occure. System resourses are not enought");
					threadSecond=null;
					GC.Collect();
				}
			}
		}
		/// <summary>
		/// Startup run on the background thread: animates the tray, loads both lists, runs a first
		/// check when any account was loaded, then puts back the resting icon and the window state.
		/// </summary>
		private void LoadAndInitAtTheBegginingOfTheProgram_ThreadProc()
		{
			// Started from this thread, the timer still ticks on the window's thread through its
			// SynchronizingObject.
			this.timerSystemTrayAnimation.Start();
			// The lists are filled on the window's own thread: under Mono, controls changed from
			// another thread while they are laid out or shown fail or hang.
			this.Invoke(new MethodInvoker(delegate
			{
				LoadTrustedSendersFromFile();
				LoadMailAccountsFromFile();
			}));
			// Only a loaded account starts a check; with none, the result box asks for one.
			if(this.listViewExtended.Items.Count>0)
			{
				this.buttonCheckNow_ThreadProc_Go();
			}
			else
			{
				this.textBoxResult.Text+="For successful checking operation you must add at least one email account!\r\n";
			}
			// The window's own thread hides or shows it: from this thread, Mono's Show and Hide wait forever.
			this.Invoke(new MethodInvoker(delegate
			{
				this.timerSystemTrayAnimation.Stop();
				this.notifyIcon.Icon=this.iconSystemTrayAni0;

				// threadSecond is still this running thread here, so
				// FreeMemoryWhenMinimizeMainForm_MysteryBug only hides the window; its
				// show-and-minimize cycle runs when no run is alive, as from the tray click.
				FreeMemoryWhenMinimizeMainForm_MysteryBug();
				if(flagIsWindowIsOnTheTop)
				{
					this.Show();
					this.Activate();
					Win32Api.ShowWindow(this.Handle, Win32Api.ShowWindowCommands.Restore);
				}
			}));
			GC.Collect();
			// Cleared last, after the window work, so the next timer tick or button press can
			// start a new run.
			threadSecond=null;
		}

		/// <summary>
		/// When no background run is alive, shows the window, forces it from Minimized to Normal
		/// and back to Minimized, then hides it; during a run it only hides it. Either way the
		/// window ends hidden and the tray icon is the way back.
		/// </summary>
		private void FreeMemoryWhenMinimizeMainForm_MysteryBug()
		{
			if(this.threadSecond==null || this.threadSecond.IsAlive==false)
			{
				this.Show();
				if(this.WindowState==System.Windows.Forms.FormWindowState.Minimized)
				{
					this.WindowState=System.Windows.Forms.FormWindowState.Normal;
				}
				this.WindowState=System.Windows.Forms.FormWindowState.Minimized;
			}
			this.Hide();
		}
		/// <summary>
		/// Tray click toggles the window: a visible one is taken off the taskbar and hidden; a
		/// hidden one is put on the taskbar, shown, activated and restored.
		/// </summary>
		private void notifyIcon_Click(object sender, System.EventArgs e)
		{
			if(flagIsWindowIsOnTheTop==true)
			{
				// ShowInTaskbar first: setting it makes the window anew, which Mono shows again.
				this.ShowInTaskbar=false;
				this.FreeMemoryWhenMinimizeMainForm_MysteryBug();
				flagIsWindowIsOnTheTop=false;
			}
			else
			{
				this.ShowInTaskbar=true;
				flagIsWindowIsOnTheTop=true;
				this.Show();
				this.Activate();
				// The native restore command brings a minimized window back to normal size, which
				// Show alone leaves minimized.
				Win32Api.ShowWindow(this.Handle, Win32Api.ShowWindowCommands.Restore);
			}
		}
		/// <summary>
		/// Removes later account rows that repeat an earlier one. Passes repeat until one pass
		/// removes nothing.
		/// </summary>
		private void listViewExtended_CheckRemoveDublicateMailAccounts()
		{
			int i=0;
			bool flagSuccessDelete;
			do
			{
				flagSuccessDelete=false;
				for(; i<this.listViewExtended.Items.Count;i++)
				{
					for(int j=i+1; j<this.listViewExtended.Items.Count;j++)
					{
						// Rows match when email, user and server agree ignoring case; column 2 is
						// only the mask and the password in Tag is not compared, so the later row
						// goes even if its password differs.
						if(String.Compare(this.listViewExtended.Items[i].SubItems[0].Text, this.listViewExtended.Items[j].SubItems[0].Text, true)==0 && 
							String.Compare(this.listViewExtended.Items[i].SubItems[1].Text, this.listViewExtended.Items[j].SubItems[1].Text, true)==0 &&
							String.Compare(this.listViewExtended.Items[i].SubItems[3].Text, this.listViewExtended.Items[j].SubItems[3].Text, true)==0)
						{
							flagSuccessDelete=true;
							// Only the later row goes, so the first spelling is kept; i steps back
							// one and the next pass starts there. Example: rows A, B, a, A: at i=0
							// the row at 2 goes; the next pass, from 0, removes the new row 2; the
							// pass after that finds no match and the loop ends.
							this.listViewExtended.Items[j].Remove();
							if(i>0)
							{
								i--;
								break;
							}
							else
							{
								i=0;
								break;
							}
						}
						else
						{
							flagSuccessDelete=false;
						}
					}
					if(flagSuccessDelete==true)
					{
						break;
					}
				}
			}
			while(flagSuccessDelete==true);
		}
		private void LoadTrustedSendersFromFile()
		{
			// Cleared here; LoadMailAccountsFromFile runs next and appends, so the startup
			// messages of both loads show together.
			this.textBoxResult.Text="";
			this.comboBoxTrustedSenders.Items.Clear();
			StreamReader inputFile = null;
			try
			{
				inputFile = new StreamReader(this.fileTrustedSenders);
				string temp="";
				int j;
				while((temp=inputFile.ReadLine())!=null)
				{
					// Lines failing IsCorrectEmailFormat, blank lines included, are dropped and
					// vanish from the file at the rewrite below.
					if(this.IsCorrectEmailFormat(temp))
					{
						j=0;
						for(j=0; j<this.comboBoxTrustedSenders.Items.Count; j++)
						{
							if(String.Compare(temp, this.comboBoxTrustedSenders.Items[j].ToString(), true)==0)
							{
								break;
							}
						}
						// j reaches Count only when no earlier entry matched ignoring case, so the
						// first spelling of each address is kept.
						if(j==this.comboBoxTrustedSenders.Items.Count)
						{
							this.comboBoxTrustedSenders.Items.Add(temp);
						}
					}
				}
				inputFile.Close();
				
				// Rewrites the file with the filtered, de-duplicated list, so file and combo box
				// hold the same entries in the same order.
				StreamWriter outputFile = null;
				try
				{
					outputFile = new StreamWriter(this.fileTrustedSenders, false);
					for(int i=0;i<this.comboBoxTrustedSenders.Items.Count;i++)
					{
						outputFile.WriteLine(this.comboBoxTrustedSenders.Items[i].ToString());
					}
					outputFile.Flush();
					outputFile.Close();
				}
				catch
				{
					if(outputFile!=null)
					{
						outputFile.Flush();
						outputFile.Close();
					}
				}
			}
			catch(Exception ex)
			{
				if(inputFile!=null)
				{
					inputFile.Close();
				}
				// A missing file lands here: the combo box stays empty and the reason is shown.
				this.textBoxResult.Text+="Error is occure while trying to add trusted senders list from file. The reason is: "+ex.Message+"\r\n";
			}
			GC.Collect();
		}
		private void LoadMailAccountsFromFile()
		{
			this.listViewExtended.Items.Clear();
			RSACryptoServiceProvider provEncryptDecryptRSA=null;
			StreamReader inputFile=null;
			try
			{
				// Binds to the named key container, which yields the stored key pair, or a new
				// pair when the container holds none.
				provEncryptDecryptRSA=new RSACryptoServiceProvider(this.intEncryptDecryptKeySizeOnRSA, new CspParameters(1, null, this.keyContainerMailAccounts));
				inputFile=new StreamReader(this.fileMailAccounts, Encoding.ASCII);
				String temp="";
				// An empty file loads nothing and reports nothing; the duplicate check still runs.
				if((temp=inputFile.ReadLine())!=null)
				{
					// The private key stays in the user's key container; only a file saved before that holds it.
					String keyXMLFormat=Encoding.ASCII.GetString(Convert.FromBase64String(temp+"\r\n"));
					// <D> is the private exponent element of the XML key form; importing only XML
					// that has it keeps a public-only first line, as SaveMailAccountsToFile
					// writes, from replacing the container's pair with a key that cannot decrypt.
					if(keyXMLFormat.IndexOf("<D>")!=-1)
					{
						provEncryptDecryptRSA.FromXmlString(keyXMLFormat);
					}
				
					while((temp=inputFile.ReadLine())!=null)
					{
						String decryptedString=Encoding.ASCII.GetString(provEncryptDecryptRSA.Decrypt(Convert.FromBase64String(temp+"\r\n"), false));
						String[] buffer=decryptedString.Split('\t');
						this.listViewExtended.Items.Add(buffer[1]);
						this.listViewExtended.Items[this.listViewExtended.Items.Count-1].SubItems.AddRange(new string[]{buffer[2],"**************",buffer[4]});
						this.listViewExtended.Items[this.listViewExtended.Items.Count-1].Tag=buffer[3];
						// Width -1 sizes each column to its longest item.
						this.listViewExtended.Columns[0].Width=-1;
						this.listViewExtended.Columns[1].Width=-1;
						this.listViewExtended.Columns[2].Width=-1;
						this.listViewExtended.Columns[3].Width=-1;
					}
					inputFile.Close();
					provEncryptDecryptRSA.Clear();
					this.textBoxResult.Text+="Account(s) from file was decrypted and loaded successfull!\r\n";
				}
				listViewExtended_CheckRemoveDublicateMailAccounts();
			}
			catch(Exception ex)
			{
				if(inputFile!=null)
				{
					inputFile.Close();
				}
				if(provEncryptDecryptRSA!=null)
				{
					provEncryptDecryptRSA.Clear();
				}
				// A line that cannot be decrypted, such as one written under another container's
				// key, stops the load there; rows already added stay, and the duplicate check is
				// skipped.
				this.textBoxResult.Text+="Error is occure while trying to load and decrypt mail accounts from file. The reason is: "+ex.Message+"\r\n";
			}
			GC.Collect();
		}
		private void SaveMailAccountsToFile()
		{
			this.textBoxResult.Text="";
			String stringToEncrypt="";
			byte[] bufferToEncrypt=null;
			String stringEncrypted="";
			byte[] bufferToWriteInFile=null;
			RSACryptoServiceProvider provRSAEncryptAndDecryptString=null;
			FileStream outputFile=null;
			try
			{
				provRSAEncryptAndDecryptString=new RSACryptoServiceProvider(this.intEncryptDecryptKeySizeOnRSA, new CspParameters(1, null, this.keyContainerMailAccounts));
				// ToXmlString(false) exports only the public part, so the private key never
				// reaches the file and the file reads back only where this container holds the
				// pair.
				String keyXMLFormat=provRSAEncryptAndDecryptString.ToXmlString(false);
				// FileMode.Create truncates an existing file first; a failure part-way leaves only
				// the lines written before it.
				outputFile=new FileStream(this.fileMailAccounts, FileMode.Create);
				byte[] bufferToWriteInFileKey=Encoding.ASCII.GetBytes(Convert.ToBase64String(Encoding.ASCII.GetBytes(keyXMLFormat))+"\r\n");
				outputFile.Write(bufferToWriteInFileKey, 0, bufferToWriteInFileKey.Length);
				for(int i=0;i<this.listViewExtended.Items.Count;i++)
				{
					stringToEncrypt=Convert.ToString((i+1), 10)+"\t"+this.listViewExtended.Items[i].SubItems[0].Text+"\t"+this.listViewExtended.Items[i].SubItems[1].Text+"\t"+this.listViewExtended.Items[i].Tag+"\t"+this.listViewExtended.Items[i].SubItems[3].Text;
					// A record over the 117-byte limit throws here; the catch reports it and the
					// file keeps only the earlier rows.
					bufferToEncrypt=provRSAEncryptAndDecryptString.Encrypt(Encoding.ASCII.GetBytes(stringToEncrypt), false);
					stringEncrypted=Convert.ToBase64String(bufferToEncrypt);
					stringEncrypted+="\r\n";
					bufferToWriteInFile=Encoding.ASCII.GetBytes(stringEncrypted);
					outputFile.Write(bufferToWriteInFile, 0, bufferToWriteInFile.Length);
				}
				outputFile.Flush();
				outputFile.Close();
				provRSAEncryptAndDecryptString.Clear();
				this.textBoxResult.Text+="Account(s) was crypted and save successfull to file!\r\n";
			}
			catch(Exception ex)
			{
				if(outputFile!=null)
				{
					outputFile.Flush();
					outputFile.Close();
				}
				if(provRSAEncryptAndDecryptString!=null)
				{
					provRSAEncryptAndDecryptString.Clear();
				}
				this.textBoxResult.Text+="Error is occure while trying to crypt and save encrypted mail accounts to file. The reason is: "+ex.Message+"\r\n";
			}
		}
		private void buttonAddAccount_Click(object sender, System.EventArgs e)
		{
			this.textBoxResult.Text="";
			try
			{
				// Adds a placeholder row in the same column layout, with a placeholder password in
				// Tag; it stays in the list only until Save Accounts writes the file.
				this.listViewExtended.Items.Add("Your@Email.com");
				this.listViewExtended.Items[this.listViewExtended.Items.Count-1].SubItems.AddRange(new string[]{"YourUserName","**************","YourPop3Server"});
				this.listViewExtended.Items[this.listViewExtended.Items.Count-1].Tag="YourPassword";
				this.listViewExtended.Columns[0].Width=-1;
				this.listViewExtended.Columns[1].Width=-1;
				this.listViewExtended.Columns[2].Width=-1;
				this.listViewExtended.Columns[3].Width=-1;
				this.textBoxResult.Text="New account was created successfull!";
			}
			catch(Exception ex)
			{
				this.textBoxResult.Text="Error is occure while trying to add new account. The reason is: "+ex.Message+"\r\n";
			}
			// A second untouched placeholder matches the first on email, user and server and is
			// removed again, so at most one placeholder row exists.
			listViewExtended_CheckRemoveDublicateMailAccounts();
			GC.Collect();
		}
		private void buttonSaveAccounts_Click(object sender, System.EventArgs e)
		{
			this.SaveMailAccountsToFile();
		}
		private void buttonDeleteAccount_Click(object sender, System.EventArgs e)
		{
			this.textBoxResult.Text="";
			if(this.listViewExtended.Items.Count>0)
			{
				if(this.listViewExtended.SelectedItems.Count>0)
				{
					// Only the first selected row is removed.
					int indexSelectedItem=this.listViewExtended.SelectedItems[0].Index;
					this.listViewExtended.Items[indexSelectedItem].Remove();
					if(this.listViewExtended.Items.Count>0)
					{
						this.listViewExtended.Select();
						// Selects the row that moved into the removed slot, or the new last row
						// when the last one went; the deletion reaches the file only through Save
						// Accounts.
						if(indexSelectedItem<this.listViewExtended.Items.Count)
						{
							this.listViewExtended.Items[indexSelectedItem].Selected=true;
						}
						else
						{
							this.listViewExtended.Items[this.listViewExtended.Items.Count-1].Selected=true;
						}
					}
					this.textBoxResult.Text="Selected account was deleted successfull!";
					listViewExtended_CheckRemoveDublicateMailAccounts();
				}
				else
				{
					this.textBoxResult.Text="Please select first some email account, and then you can delete it!";
				}
			}
			else
			{
				this.textBoxResult.Text="Please create and select first some email account, and then you can delete it!";
			}
			GC.Collect();
		}
		private void buttonAddTrustedSendersToFile_Click(object sender, System.EventArgs e)
		{
			if(this.IsCorrectEmailFormat(this.comboBoxTrustedSenders.Text))
			{
				this.textBoxResult.Text="";
				StreamWriter outputFile = null;
				try
				{
					// The file is opened for overwrite before the item is added, so failing to
					// open it leaves both file and list unchanged.
					outputFile = new StreamWriter(this.fileTrustedSenders, false);
					this.comboBoxTrustedSenders.Items.Add(this.comboBoxTrustedSenders.Text);
					int i;
					bool flagIsSimilarMailFrom;
					int j;
					for(i=0;i<this.comboBoxTrustedSenders.Items.Count;i++)
					{
						flagIsSimilarMailFrom=false;
						for(j=i+1;j<this.comboBoxTrustedSenders.Items.Count;j++)
						{
							if(String.Compare(this.comboBoxTrustedSenders.Items[i].ToString(), this.comboBoxTrustedSenders.Items[j].ToString(), true)==0)
							{
								flagIsSimilarMailFrom=true;
								break;
							}
						}
						if(flagIsSimilarMailFrom==false)
						{
							outputFile.WriteLine(this.comboBoxTrustedSenders.Items[i].ToString());
						}
					}
					outputFile.Flush();
					outputFile.Close();
					this.textBoxResult.Text="Trusted senders are saved successfull!";

					#region reload trusted senders from file
					// Reloads the combo box from the file just written, so the duplicate added
					// above disappears from the list too.
					this.comboBoxTrustedSenders.Items.Clear();
					StreamReader inputFile=null;
					try
					{
						inputFile=new StreamReader(this.fileTrustedSenders);
						String nextLine="";
						while((nextLine=inputFile.ReadLine())!=null)
						{
							this.comboBoxTrustedSenders.Items.Add(nextLine);
						}
						inputFile.Close();
					}
					catch
					{
						if(inputFile!=null)
						{
							inputFile.Close();
						}
					}
					#endregion
				}
				catch(Exception ex)
				{
					if(outputFile!=null)
					{
						outputFile.Flush();
						outputFile.Close();
					}
					this.textBoxResult.Text="Error is occure while trying to save trusted senders list to file. The reason is: "+ex.Message+"\r\n";
				}
				GC.Collect();
			}
			else
			{
				this.textBoxResult.Text="Trusted senders are not in correct email file format!";
				this.comboBoxTrustedSenders.Select();
			}
		}
		/// <summary>
		/// Accepts only ASCII letters, digits, '.', '-', '_' and '@'; none of those four symbols
		/// may be first or last, and the text needs at least one '@' and one '.'. Nothing else is
		/// checked: 'a.b@c' passes, 'a@b' fails for lack of a dot, and an empty string fails at the
		/// length test.
		/// </summary>
		private bool IsCorrectEmailFormat(String temp)
		{
			for(int i=0; i<temp.Length; i++)
			{
				if((temp[i]>='a' && temp[i]<='z') || (temp[i]>='A' && temp[i]<='Z') || (temp[i]>='0' && temp[i]<='9') || 
					 temp[i]=='.' || temp[i]=='-' || temp[i]=='_' || temp[i]=='@')
				{
				}
				else
				{
					return false;
				}
			}

			if(temp.Length>0)
			{
				if(temp[0]=='.' || temp[0]=='-' || temp[0]=='_' || temp[0]=='@' ||
					temp[temp.Length-1]=='.' || temp[temp.Length-1]=='-' || temp[temp.Length-1]=='_' || temp[temp.Length-1]=='@')
				{
					return false;
				}
				
				if(temp.IndexOf("@")==-1 || temp.IndexOf(".")==-1)
				{
					return false;
				}
				
				return true;
			}
			return false;
		}
		private bool IsCorrectIPAddressFormat(String temp)
		{
			bool flagIsCorrectIPAddressFormat;
			try
			{
				String[] buffer=temp.Split('.');
				Convert.ToByte(buffer[0]);
				Convert.ToByte(buffer[1]);
				Convert.ToByte(buffer[2]);
				Convert.ToByte(buffer[3]);
				flagIsCorrectIPAddressFormat=true;
			}
			catch
			{
				flagIsCorrectIPAddressFormat=false;
			}
			return flagIsCorrectIPAddressFormat;
		}
		private void buttonCheckNow_Click(object sender, System.EventArgs e)
		{
			this.textBoxResult.Text="";
			if(this.listViewExtended.Items.Count>0)
			{
				// Takes the same start path as the refresh timer; the tick handler does not read
				// its arguments, so nulls are passed.
				this.buttonCheckNow_ThreadTimer_Tick(null, null);
			}
			else
			{
				this.textBoxResult.Text="First insert at least one email account, and then you can check it!";
			}
		}
		private void buttonCheckNow_ThreadTimer_Tick(object sender, System.Timers.ElapsedEventArgs e)
		{
			// A tick during a run is dropped, not queued; the next chance comes one interval
			// later.
			if(threadSecond==null || threadSecond.IsAlive==false)
			{
				try
				{
					threadSecond=new Thread(new ThreadStart(buttonCheckNow_ThreadProc));
					threadSecond.Start();
				}
				catch
				{
					MessageBox.Show("Please restart the application. If problem still persist download and run program again", "Error is occure. System resourses are not enought");
					threadSecond=null;
					GC.Collect();
				}
			}
		}
		/// <summary>
		/// Check run on the background thread: the same ending as the startup run but without
		/// reloading the lists, so the rows as they stand in the window, saved or not, are what
		/// gets checked.
		/// </summary>
		private void buttonCheckNow_ThreadProc()
		{
			this.timerSystemTrayAnimation.Start();
			if(this.listViewExtended.Items.Count>0)
			{
				this.buttonCheckNow_ThreadProc_Go();
			}
			else
			{
				this.textBoxResult.Text="For successful checking operation you must add at least one email account!\r\n";
			}
			// The window's own thread hides or shows it: from this thread, Mono's Show and Hide wait forever.
			this.Invoke(new MethodInvoker(delegate
			{
				this.timerSystemTrayAnimation.Stop();
				this.notifyIcon.Icon=this.iconSystemTrayAni0;

				FreeMemoryWhenMinimizeMainForm_MysteryBug();
				if(flagIsWindowIsOnTheTop)
				{
					this.Show();
					this.Activate();
					Win32Api.ShowWindow(this.Handle, Win32Api.ShowWindowCommands.Restore);
				}
			}));
			GC.Collect();
			threadSecond=null;
		}
		/// <summary>
		/// Alternates frames on each 500 ms tick; with either frame missing the icon is left alone.
		/// </summary>
		private void SystemTrayAnimation_ThreadTimer_Tick(System.Object sender, System.Timers.ElapsedEventArgs e)
		{
			if(this.iconSystemTrayAni1!=null && this.iconSystemTrayAni2!=null)
			{
				if(this.flagSystemTrayAni==false)
				{
					this.notifyIcon.Icon=this.iconSystemTrayAni1;
					this.flagSystemTrayAni=true;
				}
				else
				{
					this.notifyIcon.Icon=this.iconSystemTrayAni2;
					this.flagSystemTrayAni=false;
				}
			}
		}
		/// <summary>
		/// Runs one full check: disables the editing controls, builds fresh per-row result lists,
		/// checks each mailbox in row order, writes the summary, re-enables the controls and
		/// empties the lists. Returns false only when the lists cannot be built.
		/// </summary>
		private bool buttonCheckNow_ThreadProc_Go()
		{
			// The controls change on the window's own thread: this runs on the start or check thread.
			this.Invoke(new MethodInvoker(delegate
			{
				this.listViewExtended.Enabled=false;
				this.buttonAddAccount.Enabled=false;
				this.buttonDeleteAccount.Enabled=false;
				this.buttonAddTrustedSendersToFile.Enabled=false;
				this.buttonCheckNow.Enabled=false;
				this.numericUpDown.Enabled=false;
				this.buttonDeleteLogFile.Enabled=false;
				this.buttonDeleteSavedAnonymousLetters.Enabled=false;
			}));
			
			#region declarration of variables for arrays to use in buttonCheckNow_ThreadProc_Go
			int i,j,k,l;
			try
			{
				// Each array gets one list per account row, so index i in every array belongs to
				// row i; buttonCheckNow_FromMailBoxes and IsCurrentEmailSpam add to them by that
				// index.
				this.arraysAnonymousEmailCountry=new ArrayList[this.listViewExtended.Items.Count];
				for(i=0; i<this.listViewExtended.Items.Count;i++)
				{
					this.arraysAnonymousEmailCountry[i]=new ArrayList();
				}
				this.arraysNormalEmailCountry=new ArrayList[this.listViewExtended.Items.Count];
				for(j=0; j<this.listViewExtended.Items.Count;j++)
				{
					this.arraysNormalEmailCountry[j]=new ArrayList();
				}
				this.arraysAnonymousEmail=new ArrayList[this.listViewExtended.Items.Count];
				for(k=0; k<this.listViewExtended.Items.Count;k++)
				{
					this.arraysAnonymousEmail[k]=new ArrayList();
				}
				this.arraysNormalEmail=new ArrayList[this.listViewExtended.Items.Count];
				for(l=0; l<this.listViewExtended.Items.Count;l++)
				{
					this.arraysNormalEmail[l]=new ArrayList();
				}
			}
			catch(Exception ex)
			{
				this.textBoxResult.Text+="Error is occure while trying to create necessary arrays. The reason is: "+ex.Message+"\r\n";
				// The controls come back and the check ends with false before any mailbox is
				// touched.
				this.Invoke(new MethodInvoker(delegate
				{
					this.listViewExtended.Enabled=true;
					this.buttonAddAccount.Enabled=true;
					this.buttonDeleteAccount.Enabled=true;
					this.buttonAddTrustedSendersToFile.Enabled=true;
					this.buttonCheckNow.Enabled=true;
					this.numericUpDown.Enabled=true;
					this.buttonDeleteLogFile.Enabled=true;
					this.buttonDeleteSavedAnonymousLetters.Enabled=true;
				}));
				foreach(ArrayList listtest in this.arraysAnonymousEmailCountry)
				{
					listtest.Clear();
				}
				foreach(ArrayList listtest in this.arraysNormalEmailCountry)
				{
					listtest.Clear();
				}
				foreach(ArrayList listtest in this.arraysAnonymousEmail)
				{
					listtest.Clear();
				}
				foreach(ArrayList listtest in this.arraysNormalEmail)
				{
					listtest.Clear();
				}
				GC.Collect();
				return false;
			}
			#endregion

			#region start check current mailboxes, create big int value what means sum numbers of all mailboxes
			// Two steps per mailbox, one before and one after its check, so the bar ends exactly
			// at its maximum: 3 accounts give a maximum of 6.
			this.Invoke(new MethodInvoker(delegate
			{
				this.progressBar.Value=0;
				this.progressBar.Minimum=0;
				this.progressBar.Maximum=this.listViewExtended.Items.Count*2;
			}));
			for(i=0; i<this.listViewExtended.Items.Count;i++)
			{
				this.Invoke(new MethodInvoker(delegate
				{
					this.progressBar.Value+=1;
				}));
				// Errors inside a mailbox are reported there and do not stop the loop, so later
				// mailboxes are still checked.
				this.buttonCheckNow_FromMailBoxes(i);
				this.Invoke(new MethodInvoker(delegate
				{
					this.progressBar.Value+=1;
				}));
			}

			int sumNumberOfAnonymousEmails=0;
			for(j=0; j<this.listViewExtended.Items.Count;j++)
			{
				sumNumberOfAnonymousEmails+=this.arraysAnonymousEmail[j].Count;
			}
			int sumNumberOfNormalEmails=0;
			for(k=0; k<this.listViewExtended.Items.Count;k++)
			{
				sumNumberOfNormalEmails+=this.arraysNormalEmail[k].Count;
			}
			#endregion

			#region write log file and write in text box informations about checked mailboxes
			StreamWriter outputFile=null;
			CountryLookup clookup=null;
			try
			{
				try
				{
					// Without the GeoIP file clookup stays null and every address list prints as
					// empty brackets; the summary is still written.
					clookup = new CountryLookup(this.fileGeoIPDataBase);
				}
				catch(Exception ex)
				{
					this.textBoxResult.Text+="Error is occure while try to open GeoIP.dat file. While this error is occuring, you can't see from which countries your received messages.  The reason is: "+ex.Message+"\r\n";
					if(clookup!=null)
					{
						clookup.Dispose();
					}
				}
				int indexOfMailBoxes=0;
				// Opened for append after all mailboxes are checked, so each run adds one block
				// per account.
				outputFile = new StreamWriter(this.fileLog, true, Encoding.ASCII);
				outputFile.WriteLine("_________________________________________________");
				this.textBoxResult.Text+="_________________________________________________\r\n";
				// indexOfMailBoxes counts along with the foreach, which walks rows in the same
				// order the arrays were indexed.
				foreach(ListViewItem temp in this.listViewExtended.Items)
				{
					outputFile.WriteLine("MailBox Name:     "+temp.SubItems[0].Text);
					this.textBoxResult.Text+="MailBox Name:     "+temp.SubItems[0].Text+"\r\n";
					outputFile.WriteLine("All Emails:       << "+Convert.ToString((arraysAnonymousEmail[indexOfMailBoxes].Count+arraysNormalEmail[indexOfMailBoxes].Count))+" >>");
					this.textBoxResult.Text+="All Emails:       << "+Convert.ToString((arraysAnonymousEmail[indexOfMailBoxes].Count+arraysNormalEmail[indexOfMailBoxes].Count))+" >>\r\n";
					try
					{
						// Integer percentage of the mailbox total: 3 anonymous of 8 gives 300/8 =
						// 37. An empty mailbox divides by zero and the catch writes the zero line
						// instead.
						outputFile.WriteLine("Anonymous Emails: << "+arraysAnonymousEmail[indexOfMailBoxes].Count+" >> << "+Convert.ToString(((arraysAnonymousEmail[indexOfMailBoxes].Count*100)/(arraysAnonymousEmail[indexOfMailBoxes].Count+arraysNormalEmail[indexOfMailBoxes].Count)))+"% >>");
						this.textBoxResult.Text+="Anonymous Emails: << "+arraysAnonymousEmail[indexOfMailBoxes].Count+" >> << "+Convert.ToString(((arraysAnonymousEmail[indexOfMailBoxes].Count*100)/(arraysAnonymousEmail[indexOfMailBoxes].Count+arraysNormalEmail[indexOfMailBoxes].Count)))+"% >>\r\n";
					}
					catch
					{
						outputFile.WriteLine("Anonymous Emails: << 0 >> << 0% >>");
						this.textBoxResult.Text+="Anonymous Emails: << 0 >> << 0% >>";
					}
					for(i=0; i<this.arraysAnonymousEmail[indexOfMailBoxes].Count; i++)
					{
						String countries="";
						String[] buffer=this.arraysAnonymousEmailCountry[indexOfMailBoxes][i].ToString().Split(',');
						foreach(String s in buffer)
						{
							if(IsCorrectIPAddressFormat(s) && clookup!=null)
							{
								countries+=clookup.lookupCountryName(s)+","+clookup.lookupCountryCode(s)+","+s+",";
							}
						}
						countries=countries.TrimStart(',');
						// Drops the comma left after the last triplet.
						countries=countries.TrimEnd(',');

						outputFile.WriteLine("\t    "+this.arraysAnonymousEmail[indexOfMailBoxes][i].ToString()+" ["+countries+"]");
						this.textBoxResult.Text+="\t    "+this.arraysAnonymousEmail[indexOfMailBoxes][i].ToString()+" ["+countries+"]\r\n";
					}
					outputFile.WriteLine("");
					this.textBoxResult.Text+="\r\n";
					try
					{
						// Same integer percentage for normal messages; with truncation the two may
						// sum below 100, e.g. 3 and 5 of 8 give 37 and 62.
						outputFile.WriteLine("Normal Emails:    << "+arraysNormalEmail[indexOfMailBoxes].Count+" >> << "+Convert.ToString(((arraysNormalEmail[indexOfMailBoxes].Count*100)/(arraysAnonymousEmail[indexOfMailBoxes].Count+arraysNormalEmail[indexOfMailBoxes].Count)))+"% >>");
						this.textBoxResult.Text+="Normal Emails:    << "+arraysNormalEmail[indexOfMailBoxes].Count+" >> << "+Convert.ToString(((arraysNormalEmail[indexOfMailBoxes].Count*100)/(arraysAnonymousEmail[indexOfMailBoxes].Count+arraysNormalEmail[indexOfMailBoxes].Count)))+"% >>\r\n";
					}
					catch
					{
						outputFile.WriteLine("Normal Emails: << 0 >> << 0% >>");
						this.textBoxResult.Text+="Normal Emails: << 0 >> << 0% >>";
					}
					for(i=0; i<this.arraysNormalEmail[indexOfMailBoxes].Count; i++)
					{
						String countries="";
						String[] buffer=this.arraysNormalEmailCountry[indexOfMailBoxes][i].ToString().Split(',');
						foreach(String s in buffer)
						{
							if(IsCorrectIPAddressFormat(s) && clookup!=null)
							{
								countries+=clookup.lookupCountryName(s)+","+clookup.lookupCountryCode(s)+","+s+",";
							}
						}
						countries=countries.TrimStart(',');
						countries=countries.TrimEnd(',');

						outputFile.WriteLine("\t    "+this.arraysNormalEmail[indexOfMailBoxes][i].ToString()+" ["+countries+"]");
						this.textBoxResult.Text+="\t    "+this.arraysNormalEmail[indexOfMailBoxes][i].ToString()+" ["+countries+"]\r\n";
					}
					outputFile.WriteLine("");
					this.textBoxResult.Text+="\r\n";
					// The invariant culture keeps day and month names in English whatever the
					// user's settings.
					outputFile.WriteLine("This Summary is from: "+DateTime.Now.ToString("dd dddd, M MMMM, yyyy, HH:mm:ss", DateTimeFormatInfo.InvariantInfo));
					this.textBoxResult.Text+="This Summary is from: "+DateTime.Now.ToString("dd dddd, M MMMM, yyyy, HH:mm:ss", DateTimeFormatInfo.InvariantInfo)+"\r\n";
					outputFile.WriteLine("_________________________________________________");
					this.textBoxResult.Text+="_________________________________________________\r\n";
					indexOfMailBoxes++;
				}
				if(clookup!=null)
				{
					clookup.Dispose();
				}
				outputFile.Flush();
				outputFile.Close();
			}
			catch(Exception ex)
			{
				// A failure here, such as a locked log file, ends the summary part-way; the
				// controls still come back below.
				this.textBoxResult.Text+="Error is occure while checking current mailbox. The reason is: "+ex.Message+"\r\n";
				if(outputFile!=null)
				{
					outputFile.Flush();
					outputFile.Close();
				}
			}
			#endregion
			
			// Controls come back whether or not the summary was written.
			this.Invoke(new MethodInvoker(delegate
			{
				this.listViewExtended.Enabled=true;
				this.buttonAddAccount.Enabled=true;
				this.buttonDeleteAccount.Enabled=true;
				this.buttonAddTrustedSendersToFile.Enabled=true;
				this.buttonCheckNow.Enabled=true;
				this.numericUpDown.Enabled=true;
				this.buttonDeleteLogFile.Enabled=true;
				this.buttonDeleteSavedAnonymousLetters.Enabled=true;
			}));
			#region release used arrays
			// Emptying the lists drops the stored addresses; the arrays themselves stay until the
			// next check replaces them.
			foreach(ArrayList listtest in this.arraysAnonymousEmailCountry)
			{
				listtest.Clear();
			}
			foreach(ArrayList listtest in this.arraysNormalEmailCountry)
			{
				listtest.Clear();
			}
			foreach(ArrayList listtest in this.arraysAnonymousEmail)
			{
				listtest.Clear();
			}
			foreach(ArrayList listtest in this.arraysNormalEmail)
			{
				listtest.Clear();
			}
			#endregion
			GC.Collect();
			return true;
		}

		/// <summary>
		/// Classifies .eml files from a fixed folder, NoSpam1 to NoSpam33 and Spam1 to Spam55, into
		/// the given row's result lists; with IsCheckFromFile true the verdicts only go into the
		/// lists and nothing is sent to any server.
		/// </summary>
		private void buttonCheckNow_FromFiles(int indexOfMailBoxes)
		{
			#region check from no spam eml emails
			for(int k=1; k<34; k++)
			{
				this.IsCurrentEmailSpam(@"c:\7\PreventFakeEmails\NoSpam\NoSpam"+k+".eml", indexOfMailBoxes, true);
			}
			#endregion
			#region check from spam eml emails
			for(int k=1; k<56; k++)
			{
				this.IsCurrentEmailSpam(@"c:\7\PreventFakeEmails\Spam\Spam"+k+".eml", indexOfMailBoxes, true);
			}
			#endregion
		}
		/// <summary>
		/// Runs one POP3 session for the given row: greeting, USER, PASS, LIST, then for each
		/// listed message RETR, classification and, for an anonymous one, DELE, and finally QUIT.
		/// </summary>
		private void buttonCheckNow_FromMailBoxes(int indexOfMailBoxes)
		{
			String log="";
			Socket newSocket=null;
			FileStream outputFile=null;
			#region POP3
			try
			{
				// The server name from column 3 is resolved and its first address used on port
				// 110, the standard POP3 port.
				IPHostEntry ipHostEntry=Dns.Resolve(this.listViewExtended.Items[indexOfMailBoxes].SubItems[3].Text);
				IPAddress myIp=ipHostEntry.AddressList[0];
				IPEndPoint ipEndpoint=new IPEndPoint(myIp, 110);
				newSocket = new Socket(ipEndpoint.Address.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
				try
				{
					byte[] bufferUser=Encoding.ASCII.GetBytes("USER "+this.listViewExtended.Items[indexOfMailBoxes].SubItems[1].Text+"\r\n");
					byte[] bufferPass=Encoding.ASCII.GetBytes("PASS "+this.listViewExtended.Items[indexOfMailBoxes].Tag+"\r\n");
					byte[] bufferList=Encoding.ASCII.GetBytes("LIST\r\n");
					byte[] bufferQuit=Encoding.ASCII.GetBytes("QUIT\r\n");
					Byte[] readBuffer=new Byte[1024];
					String temp="";
					newSocket.Connect(ipEndpoint);
					log+=newSocket.RemoteEndPoint.ToString()+"\r\n";

					temp="";
					// One Receive is taken as the whole one-line reply; a reply starting '-' is
					// the POP3 '-ERR' status, and the throw hands the session to the general catch
					// below.
					int numReceived=newSocket.Receive(readBuffer);
					temp=Encoding.ASCII.GetString(readBuffer, 0, numReceived);
					log+=temp;
					if(temp.StartsWith("-"))
					{
						throw new Exception();
					}
					newSocket.Send(bufferUser, 0, bufferUser.Length, 0);
					log+=Encoding.ASCII.GetString(bufferUser);
					temp="";
					numReceived=newSocket.Receive(readBuffer);
					temp=Encoding.ASCII.GetString(readBuffer, 0, numReceived);
					log+=temp;
					if(temp.StartsWith("-"))
					{
						throw new Exception();
					}
					newSocket.Send(bufferPass, 0, bufferPass.Length, 0);
					log+=Encoding.ASCII.GetString(bufferPass);
					temp="";
					numReceived=newSocket.Receive(readBuffer);
					temp=Encoding.ASCII.GetString(readBuffer, 0, numReceived);
					log+=temp;
					if(temp.StartsWith("-"))
					{
						throw new Exception();
					}
					newSocket.Send(bufferList, 0, bufferList.Length, 0);
					log+=Encoding.ASCII.GetString(bufferList);
					temp="";
					// LIST's reply spans many lines, so reading goes on until the text ends with
					// the CRLF.CRLF terminator; a zero-byte read means the server closed.
					while(true)
					{
						numReceived=newSocket.Receive(readBuffer);
						if(numReceived==0)
						{
							throw new Exception();
						}
						temp+=Encoding.ASCII.GetString(readBuffer, 0, numReceived);
						if(temp.EndsWith("\r\n.\r\n"))
						{
							break;
						}
					}
					log+=temp;
					// Example: '+OK 2 messages\r\n1 120\r\n2 300\r\n.\r\n' splits on '\n' into
					// five parts; the status line, the '.' line and the empty part after the last
					// '\n' are skipped, and '1 120\r' and '2 300\r' give message numbers 1 and 2.
					String[] buffer=temp.Split('\n');
					for(int i=0; i<buffer.Length; i++)
					{
						if(i==0 || i==buffer.Length-2 || i==buffer.Length-1)
						{
						}
						else
						{
							String[] number=buffer[i].Split(' ');
							byte[] bufferRetr=Encoding.ASCII.GetBytes("RETR "+number[0]+"\r\n");
							// The scratch file is recreated for each message; its stream is the
							// outer outputFile, so one left open by an error is closed at the end
							// of this method.
							outputFile=new FileStream(this.fileIsSpamCurrentLetter, FileMode.Create);
							newSocket.Send(bufferRetr, 0, bufferRetr.Length, 0);
							log+=Encoding.ASCII.GetString(bufferRetr);
							temp="";
							while(true)
							{
								numReceived=newSocket.Receive(readBuffer);
								if(numReceived==0)
								{
									throw new Exception();
								}
								// The raw reply is saved, '+OK' line and final '.' line included;
								// IsCurrentEmailSpam reads it line by line for headers.
								outputFile.Write(readBuffer, 0, numReceived);
								// The last bytes of the reads before too: the terminator may come split over two reads.
								temp=temp.Substring(Math.Max(temp.Length-4, 0))+Encoding.ASCII.GetString(readBuffer, 0, numReceived);
								if(temp.EndsWith("\r\n.\r\n"))
								{
									break;
								}
							}
							outputFile.Flush();
							outputFile.Close();
							bool isSpam=false;
							try
							{
								// Any exception while classifying keeps the message on the server.
								isSpam=this.IsCurrentEmailSpam(this.fileIsSpamCurrentLetter, indexOfMailBoxes, false);
							}
							catch
							{
								isSpam=false;
							}
							try
							{
								// The scratch file goes even for a kept message; a delete failure
								// is only reported.
								File.Delete(this.fileIsSpamCurrentLetter);
							}
							catch(Exception ex)
							{
								this.textBoxResult.Text+=ex.Message+"\r\n";
							}
							if(isSpam==true)
							{
								// Under POP3, DELE only marks the message; the server removes
								// marked messages when the session ends with QUIT.
								byte[] bufferDele=Encoding.ASCII.GetBytes("DELE "+number[0]+"\r\n");
								newSocket.Send(bufferDele, 0, bufferDele.Length, 0);
								log+=Encoding.ASCII.GetString(bufferDele);
								temp="";
								numReceived=newSocket.Receive(readBuffer);
								temp=Encoding.ASCII.GetString(readBuffer, 0, numReceived);
								log+=temp;
								if(temp.StartsWith("-"))
								{
									throw new Exception();
								}
							}
						}
					}
					newSocket.Send(bufferQuit, 0, bufferQuit.Length, 0);
					log+=Encoding.ASCII.GetString(bufferQuit);
					temp="";
					numReceived=newSocket.Receive(readBuffer);
					temp=Encoding.ASCII.GetString(readBuffer, 0, numReceived);
					log+=temp;
					if(temp.StartsWith("-"))
					{
						throw new Exception();
					}
					newSocket.Shutdown(SocketShutdown.Both);
					newSocket.Close();
				}
				catch(System.ArgumentNullException argNullExp)
				{
					// Each handler ends the session the same way: if the socket is still connected
					// it sends QUIT, reads one reply and closes the socket, then names the account
					// in the result box.
					if(newSocket!=null && newSocket.Connected)
					{
						int numReceived=0;
						byte[] bufferQuit=Encoding.ASCII.GetBytes("QUIT\r\n");
						Byte[] readBuffer=new Byte[1024];
						newSocket.Send(bufferQuit, 0, bufferQuit.Length, 0);
						log+=Encoding.ASCII.GetString(bufferQuit);
						numReceived=newSocket.Receive(readBuffer);
						log+=Encoding.ASCII.GetString(readBuffer, 0, numReceived);
						newSocket.Shutdown(SocketShutdown.Both);
						newSocket.Close();
					}
					log+="ArgumentNullException : "+argNullExp.ToString();
					this.textBoxResult.Text+="Error is occure while checking mailbox "+this.listViewExtended.Items[indexOfMailBoxes].SubItems[0].Text+". The reason is: "+argNullExp.Message+"\r\n";
				}
				catch(SocketException sockExp)
				{
					if(newSocket!=null && newSocket.Connected)
					{
						int numReceived=0;
						byte[] bufferQuit=Encoding.ASCII.GetBytes("QUIT\r\n");
						Byte[] readBuffer=new Byte[1024];
						newSocket.Send(bufferQuit, 0, bufferQuit.Length, 0);
						log+=Encoding.ASCII.GetString(bufferQuit);
						numReceived=newSocket.Receive(readBuffer);
						log+=Encoding.ASCII.GetString(readBuffer, 0, numReceived);
						newSocket.Shutdown(SocketShutdown.Both);
						newSocket.Close();
					}
					log+="SocketException : "+sockExp.ToString();
					this.textBoxResult.Text+="Error is occure while checking mailbox "+this.listViewExtended.Items[indexOfMailBoxes].SubItems[0].Text+". The reason is: "+sockExp.Message+"\r\n";
				}
				catch(Exception exp)
				{
					if(newSocket!=null && newSocket.Connected)
					{
						int numReceived=0;
						byte[] bufferQuit=Encoding.ASCII.GetBytes("QUIT\r\n");
						Byte[] readBuffer=new Byte[1024];
						newSocket.Send(bufferQuit, 0, bufferQuit.Length, 0);
						log+=Encoding.ASCII.GetString(bufferQuit);
						numReceived=newSocket.Receive(readBuffer);
						log+=Encoding.ASCII.GetString(readBuffer, 0, numReceived);
						newSocket.Shutdown(SocketShutdown.Both);
						newSocket.Close();
					}
					log+="Unexpected exception : "+exp.ToString();
					this.textBoxResult.Text+="Error is occure while checking mailbox "+this.listViewExtended.Items[indexOfMailBoxes].SubItems[0].Text+". The reason is: "+exp.Message+"\r\n";
				}
			}
			catch(Exception exp)
			{
				// The outer catch takes failures before the inner try, such as a server name that
				// does not resolve or a socket that cannot be created.
				if(newSocket!=null && newSocket.Connected)
				{
					int numReceived=0;
					byte[] bufferQuit=Encoding.ASCII.GetBytes("QUIT\r\n");
					Byte[] readBuffer=new Byte[1024];
					newSocket.Send(bufferQuit, 0, bufferQuit.Length, 0);
					log+=Encoding.ASCII.GetString(bufferQuit);
					numReceived=newSocket.Receive(readBuffer);
					log=Encoding.ASCII.GetString(readBuffer, 0, numReceived);
					newSocket.Shutdown(SocketShutdown.Both);
					newSocket.Close();
				}
				log+="Unexpected exception : "+exp.ToString();
				this.textBoxResult.Text+="Error is occure while checking mailbox "+this.listViewExtended.Items[indexOfMailBoxes].SubItems[0].Text+". The reason is: "+exp.Message+"\r\n";
			}
			#endregion
			// Closes a scratch-file stream left open when the session failed during a download.
			if(outputFile!=null)
			{
				outputFile.Close();
			}
		}
		/// <summary>
		/// Decides whether a message file is anonymous from its first From line, its subject and
		/// the first lines of its Received headers, matched against the sender domain's mail
		/// servers and the trusted list. The verdict is recorded in the row's lists, and anonymous
		/// messages are copied into the row's folder. Returns true, meaning delete, only for an
		/// anonymous message that was copied or already saved identically, and only when
		/// IsCheckFromFile is false.
		/// </summary>
		private bool IsCurrentEmailSpam(String file, int indexOfMailBoxes, bool IsCheckFromFile)
		{
			#region find MAIL FROM eml file
			String line="";
			StreamReader inputFile=new StreamReader(file);
			String mailFrom="";
			// Only the first line starting 'From: ' or 'from: ' is read, without folded
			// continuations. With no such line, line ends null and Split below throws, so the
			// mailbox caller keeps the message and it is left out of the summary.
			while((line=inputFile.ReadLine())!=null)
			{
				if(line.StartsWith("From: ") || line.StartsWith("from: "))
				{
					break;
				}
			}
			if(inputFile!=null)
			{
				inputFile.Close();
			}
			String[] buffer;
			buffer = line.Split(' ');
			int i,j,p,q;
			int k=0;
			for(i=buffer.Length-1; i>=0; i--)
			{
				if((k=buffer[i].LastIndexOf("@"))!=-1)
				{
					break;
				}
			}
			for(j=(k+1); j<buffer[i].Length; j++)
			{
				if((buffer[i][j]>='a' && buffer[i][j]<='z') || (buffer[i][j]>='A' && buffer[i][j]<='Z') || (buffer[i][j]>='0' && buffer[i][j]<='9') || buffer[i][j]=='.' ||
				   buffer[i][j]=='-' || buffer[i][j]=='_')
				{
				}
				else
				{
					break;
				}
			}
			p=j;
			for(j=(k-1); j>=0; j--)
			{
				if((buffer[i][j]>='a' && buffer[i][j]<='z') || (buffer[i][j]>='A' && buffer[i][j]<='Z') || (buffer[i][j]>='0' && buffer[i][j]<='9') || buffer[i][j]=='.' ||
					buffer[i][j]=='-' || buffer[i][j]=='_')
				{
				}
				else
				{
					break;
				}
			}
			q=j+1;
			mailFrom=buffer[i].Substring(q, p-q);
			// Leading and trailing '-', '.' and '_' go, as IsCorrectEmailFormat forbids them at
			// the ends, so trusted-list entries can match.
			mailFrom=mailFrom.TrimStart(new char[]{'-','.','_'});
			mailFrom=mailFrom.TrimEnd(new char[]{'-','.','_'});
			#endregion
			#region find Subject eml file
			String subject="";
			inputFile=new StreamReader(file);
			while((line=inputFile.ReadLine())!=null)
			{
				if(line.StartsWith("Subject: ") || line.StartsWith("subject: "))
				{
					break;
				}
			}
			if(line!=null)
			{
				// Only the capitalized prefix is removed, so a lowercase 'subject: ' line keeps
				// it; with no subject line the subject stays empty.
				subject=line.Replace("Subject: ", "");
			}
			if(inputFile!=null)
			{
				inputFile.Close();
			}
			#endregion
			#region get Received eml file
			inputFile=new StreamReader(file);
			ArrayList strReceived=new ArrayList();
			bool flagIsReceivedDetected=false;
			// Collecting starts at the first Received header; after it, further Received headers
			// and indented continuation lines are kept, and the loop ends at the blank line that
			// ends the headers or at the next other line containing ': '.
			while((line=inputFile.ReadLine())!=null)
			{
				if(line.StartsWith("Received: ") || line.StartsWith("received: "))
				{
					if(flagIsReceivedDetected==false)
					{
						strReceived.Add(line);
						flagIsReceivedDetected=true;
						continue;
					}
				}
				if(flagIsReceivedDetected==true)
				{
					if(line.StartsWith("Received: ") || line.StartsWith("received: "))
					{
						strReceived.Add(line);
						continue;
					}
				}
				if(flagIsReceivedDetected==true)
				{
					if(!line.StartsWith("Received: ") || !line.StartsWith("received: "))
					{
						if(line.Length>0 && (line[0]==' '  || line[0]=='\t'))
						{
							strReceived.Add(line);
							continue;
						}
					}
				}
				if(flagIsReceivedDetected==true)
				{
					if(line.Length==0 || ((line[0]!=' '  || line[0]!='\t') && line.IndexOf(": ")!=-1))
					{
						break;
					}
				}
			}
			if(inputFile!=null)
			{
				inputFile.Close();
			}
			// Only lines starting 'Received: ' survive, so each header is matched by its first
			// line alone; continuation lines and lowercase 'received: ' lines drop out.
			// Lowercasing matches the lowercase entries from GetDNSofMailFrom.
			ArrayList strReceivedClear=new ArrayList();
			for(i=0; i<strReceived.Count; i++)
			{
				if(strReceived[i].ToString().StartsWith("Received: "))
				{
					strReceivedClear.Add(strReceived[i]);
				}
			}
			strReceived.Clear();
			strReceived=(ArrayList)(strReceivedClear.Clone());
			strReceivedClear.Clear();
			for(i=0; i<strReceived.Count; i++)
			{
				strReceived[i]=strReceived[i].ToString().ToLower();
			}
			#endregion
			#region get all smtp servers (mecanizam de trimitere emailuri destul de complecs realziat de eMAIL SMTP)
			ArrayList allSmtpServersAndItsIpAddresses=new ArrayList();
			// The domain is the text after the first '@'. The list comes back lowercased as
			// alternating name and address: even indexes hold server names, odd ones addresses.
			GetDNSofMailFrom(mailFrom.Split('@')[1], ref allSmtpServersAndItsIpAddresses);
			bool flagIsEMail=true;
			// First pass: a full server name or address anywhere in any Received line makes the
			// message normal.
			for(k=0; k<allSmtpServersAndItsIpAddresses.Count;k++)
			{
				for(int m=0; m<strReceived.Count;m++)
				{
					if(strReceived[m].ToString().IndexOf(allSmtpServersAndItsIpAddresses[k].ToString())!=-1)
					{
						flagIsEMail=false;
						break;
					}
				}
				if(flagIsEMail==false)
				{
					break;
				}
			}
			if(flagIsEMail)
			{
				for(k=0; k<allSmtpServersAndItsIpAddresses.Count;k++)
				{
					if(k%2==0)
					{
						String[] temp=allSmtpServersAndItsIpAddresses[k].ToString().Split('.');
						for(int m=0; m<strReceived.Count;m++)
						{
							if(strReceived[m].ToString().IndexOf(temp[temp.Length-2]+"."+temp[temp.Length-1])!=-1)
							{
								flagIsEMail=false;
								break;
							}
						}
						if(flagIsEMail==true)
						{
							continue;
						}
						else
						{
							break;
						}
					}
					else
					{
						String[] temp=allSmtpServersAndItsIpAddresses[k].ToString().Split('.');
						for(int m=0; m<strReceived.Count;m++)
						{
							if(strReceived[m].ToString().IndexOf(temp[temp.Length-4]+"."+temp[temp.Length-3]+"."+temp[temp.Length-2])!=-1)
							{
								flagIsEMail=false;
								break;
							}
						}
						if(flagIsEMail==false)
						{
							break;
						}
						
						if(flagIsEMail==true)
						{
							for(int m=0; m<strReceived.Count;m++)
							{
								if(strReceived[m].ToString().IndexOf(temp[temp.Length-4]+"."+temp[temp.Length-3])!=-1)
								{
									flagIsEMail=false;
									break;
								}
							}
							if(flagIsEMail==false)
							{
								break;
							}
						}
					}
				}
			}
			strReceived.Clear();
			strReceived=null;
			#endregion
			#region check if Sender is belong to trusted senders list- if yes - flag did not check few headers which guarantees that email is not spam
			try
			{
				// Read by its literal name, the same file as fileTrustedSenders; a whole-line
				// match ignoring case makes the message normal, and a missing file changes
				// nothing.
				inputFile=new StreamReader("Trusted Senders.ini");
				line="";
				while((line=inputFile.ReadLine())!=null)
				{
					if(String.Compare(line, mailFrom, true)==0)
					{
						flagIsEMail=false;
						break;
					}
				}
				if(inputFile!=null)
				{
					inputFile.Close();
				}
			}
			catch
			{
				if(inputFile!=null)
				{
					inputFile.Close();
				}
			}
			#endregion
			if(flagIsEMail)
			{
				// Strips the nine characters Windows forbids in file names, as sender and subject
				// become part of the saved file's name.
				mailFrom=mailFrom.Replace("\\", "");
				mailFrom=mailFrom.Replace("/", "");
				mailFrom=mailFrom.Replace(":", "");
				mailFrom=mailFrom.Replace("*", "");
				mailFrom=mailFrom.Replace("?", "");
				mailFrom=mailFrom.Replace("\"", "");
				mailFrom=mailFrom.Replace("<", "");
				mailFrom=mailFrom.Replace(">", "");
				mailFrom=mailFrom.Replace("|", "");
				subject=subject.Replace("\\", "");
				subject=subject.Replace("/", "");
				subject=subject.Replace(":", "");
				subject=subject.Replace("*", "");
				subject=subject.Replace("?", "");
				subject=subject.Replace("\"", "");
				subject=subject.Replace("<", "");
				subject=subject.Replace(">", "");
				subject=subject.Replace("|", "");
				String temp="";
				for(i=0; i<allSmtpServersAndItsIpAddresses.Count; i++)
				{
					if((i%2)!=0)
					{
						temp+=allSmtpServersAndItsIpAddresses[i]+",";
					}
				}
				this.arraysAnonymousEmailCountry[indexOfMailBoxes].Add(temp);
				// The message counts as anonymous in the summary even if saving it fails below.
				this.arraysAnonymousEmail[indexOfMailBoxes].Add(mailFrom);
				//
				// begin start file 
				//
				try
				{
					// The folder is the account's email from column 0, relative to the working
					// directory. When it exists, a copy is made only if IsFileUnique finds no
					// identical saved file; an identical saved file still leaves the result true,
					// so the message is deleted.
					if(Directory.Exists(this.listViewExtended.Items[indexOfMailBoxes].SubItems[0].Text)==true)
					{
						if(IsFileUnique(file, mailFrom, subject, indexOfMailBoxes))
						{
							// Name is sender_subject_time.eml; the time uses commas where ':'
							// would stand, which file names cannot hold, and seven fraction digits
							// to keep names apart.
							File.Copy(file, this.listViewExtended.Items[indexOfMailBoxes].SubItems[0].Text+"\\"+mailFrom+"_"+subject+"_"+DateTime.Now.ToString("yyyy-MM-dd-HH,mm,fffffff")+".eml");
						}
					}
					else
					{
						Directory.CreateDirectory(this.listViewExtended.Items[indexOfMailBoxes].SubItems[0].Text);
						File.Copy(file, this.listViewExtended.Items[indexOfMailBoxes].SubItems[0].Text+"\\"+mailFrom+"_"+subject+"_"+DateTime.Now.ToString("yyyy-MM-dd-HH,mm,fffffff")+".eml");
					}

				}
				catch
				{
					// Any failure here, IsFileUnique's exception included, turns the result to
					// normal and keeps the message on the server.
					flagIsEMail=false;
				}
				//
				// end start file 
				//
			}
			else
			{
				String temp="";
				for(i=0; i<allSmtpServersAndItsIpAddresses.Count; i++)
				{
					if((i%2)!=0)
					{
						temp+=allSmtpServersAndItsIpAddresses[i]+",";
					}
				}
				this.arraysNormalEmailCountry[indexOfMailBoxes].Add(temp);
				this.arraysNormalEmail[indexOfMailBoxes].Add(mailFrom);
			}


			allSmtpServersAndItsIpAddresses.Clear();
			allSmtpServersAndItsIpAddresses=null;
			// Only mailbox checks get the verdict; file checks always get false.
			if(IsCheckFromFile==false)
			{
				return flagIsEMail;
			}
			return false;
		}
		/// <summary>
		/// Looks in the row's folder for a saved copy of the message. A candidate must have a path
		/// containing both the sender and subject texts and the same byte length; its lines are
		/// then compared with the message's, ignoring case, until either file ends, and a full
		/// match returns false at once. An empty subject matches every path. Any error closes the
		/// message reader and throws a plain Exception.
		/// </summary>
		private bool IsFileUnique(String fileName, String tagMailFrom, String tagSubject, int indexOfMailBoxes)
		{
			FileInfo fileInfoOne=null;
			FileInfo fileInfoTwo=null;
			StreamReader inputFileOne=null;
			StreamReader inputFileTwo=null;
			String tempOne="";
			String tempTwo="";
			bool flagIsUnique=true;
			try
			{
				fileInfoOne = new FileInfo(fileName);
				inputFileOne=new StreamReader(fileName);
				String[] originalFiles = Directory.GetFiles(this.listViewExtended.Items[indexOfMailBoxes].SubItems[0].Text);
				foreach (string f in originalFiles)
				{
					fileInfoTwo = new FileInfo(f);
					if(f.IndexOf(tagMailFrom)!=-1 && f.IndexOf(tagSubject)!=-1 && fileInfoOne.Length==fileInfoTwo.Length)
					{
						flagIsUnique=false;
						inputFileTwo=new StreamReader(f);
						// The message reader is rewound for each candidate; DiscardBufferedData
						// drops text buffered from the previous comparison.
						inputFileOne.BaseStream.Position=0;
						inputFileOne.DiscardBufferedData();
						while(((tempTwo=inputFileTwo.ReadLine())!=null) && ((tempOne=inputFileOne.ReadLine())!=null))
						{
							if(String.Compare(tempTwo, tempOne, true)!=0)
							{
								flagIsUnique=true;
								break;
							}
						}
						inputFileTwo.Close();
						if(flagIsUnique==false)
						{
							break;
						}
					}
				}
			}
			catch
			{
				if(inputFileOne!=null)
				{
					inputFileOne.Close();
				}
				throw new Exception();
			}
			inputFileOne.Close();
			return flagIsUnique;
		}
		/// <summary>
		/// Fills the list with the mail servers of the domain passed as mailFrom, as alternating
		/// name and address, through the DNSLookup MX query and its MoveNext iteration. Any failure
		/// switches to the web lookup, keeping entries already added. If the list is still empty,
		/// the domain itself and its address are used, or only the name when it does not resolve.
		/// </summary>
		private void GetDNSofMailFrom(String mailFrom, ref ArrayList AllSmtpServersAndItsIpAddresses)
		{
			IPAddress ipAddress=null;
			#region get all smtp servers (mecanizam de trimitere emailuri destul de complecs realziat de eMAIL SMTP)
			#region get dns servers using DNSLookup.dll
			try
			{
				DNS dns=new DNS();
				dns.Lookup(mailFrom, DNS.RecordType.MX);
				AllSmtpServersAndItsIpAddresses.Add(dns.MX_ServerName);
				// Only the first address of each server is kept, so entries stay in name, address
				// pairs.
				ipAddress=Dns.Resolve(dns.MX_ServerName).AddressList[0];
				AllSmtpServersAndItsIpAddresses.Add(ipAddress);
				while(dns.MoveNext()==true)
				{
					AllSmtpServersAndItsIpAddresses.Add(dns.MX_ServerName);
					ipAddress=Dns.Resolve(dns.MX_ServerName).AddressList[0];
					AllSmtpServersAndItsIpAddresses.Add(ipAddress);
				}
			}
			catch
			{
				this.textBoxResult.Text+="1.Can't use DNSLookup.dll, instead will get MX DNS records from Web Server!\r\n";
				this.GetMXRecordesFromWebSiteNotDirectly(mailFrom, ref AllSmtpServersAndItsIpAddresses);
			}
			#endregion
			#region finally if can't get mx dns records, will add that domen name from senders email adress
			try
			{
				if(AllSmtpServersAndItsIpAddresses.Count==0)
				{
					AllSmtpServersAndItsIpAddresses.Add(mailFrom);
					try
					{
						ipAddress=Dns.Resolve(mailFrom).AddressList[0];
						AllSmtpServersAndItsIpAddresses.Add(ipAddress);
					}
					catch
					{
						this.textBoxResult.Text+="3.Can't use domain from email address! Sorry, try again laiter.\r\n";
					}
				}
				for(int i=0; i<AllSmtpServersAndItsIpAddresses.Count; i++)
				{
					AllSmtpServersAndItsIpAddresses[i]=AllSmtpServersAndItsIpAddresses[i].ToString().ToLower();
				}
			}
			catch
			{
			}
			#endregion
			#endregion
		}
		/// <summary>
		/// Fallback MX lookup over HTTP: reads the lookup page for the domain and, from each line
		/// starting ' &lt;TR&gt;&lt;TD&gt;' or ' &lt;tr&gt;&lt;td&gt;', takes the third-from-last
		/// '&gt;'-separated piece, trims dots and spaces from its first word and uses it as a
		/// server name, appending the name and its first address. Any failure stops at that point
		/// and keeps what was already added.
		/// </summary>
		private void GetMXRecordesFromWebSiteNotDirectly(String mailFrom, ref ArrayList AllSmtpServersAndItsIpAddresses)
		{
			HttpWebRequest httpWebRequest=null;
			HttpWebResponse httpWebResponse=null;
			#region get MX DNS records from web server
			try
			{
				httpWebRequest=(HttpWebRequest)HttpWebRequest.Create("http://www.dnsstuff.com/tools/lookup.ch?name="+mailFrom+"&type=mx");
				httpWebResponse=(HttpWebResponse)httpWebRequest.GetResponse();
				StreamReader inputFile=new StreamReader(httpWebResponse.GetResponseStream(), Encoding.ASCII);
				String temp="";
				IPAddress ipAddress=null;
				while((temp=inputFile.ReadLine())!=null)
				{
					if(temp.StartsWith(" <TR><TD>") || temp.StartsWith(" <tr><td>"))
					{
						String[] buffer=temp.Split('>');
						String[] buffer2=buffer[buffer.Length-3].Split(' ');
						buffer2[0]=buffer2[0].TrimStart(new char[]{'.',' '});
						buffer2[0]=buffer2[0].TrimEnd(new char[]{'.',' '});
						AllSmtpServersAndItsIpAddresses.Add(buffer2[0]);
						ipAddress=Dns.Resolve(buffer2[0]).AddressList[0];
						AllSmtpServersAndItsIpAddresses.Add(ipAddress);
					}
				}
				inputFile.Close();
				httpWebResponse.Close();
			}
			catch
			{
				if(httpWebResponse!=null)
				{
					httpWebResponse.Close();
				}
				this.textBoxResult.Text+="2.Can't get MX DNS records from Web Server, instead will use only domain from email address!\r\n";
			}
			#endregion
		}

		private void numericUpDown_ValueChanged(object sender, System.EventArgs e)
		{
			// Applies a new interval at once: setting Interval on a running System.Timers.Timer
			// restarts its count. Example: 30 minutes gives 1800000 ms.
			this.timerRefresh.Interval=(int)this.numericUpDown.Value*60000;
		}

		private void buttonDeleteLogFile_Click(object sender, System.EventArgs e)
		{
			this.textBoxResult.Text="";
			// A missing log file is reported instead of attempting the delete.
			if(File.Exists(this.fileLog))
			{
				try
				{
					File.Delete(this.fileLog);
					this.textBoxResult.Text="Log.txt file was deleted successfull!";
				}
				catch(Exception ex)
				{
					this.textBoxResult.Text="Error is occure while trying to delete Log.txt file. The reason is: "+ex.Message+"\r\n";
				}
			}
			else
			{
				this.textBoxResult.Text="Error is occure while trying to delete Log.txt file. The reason is: File doesn't exist. It was deleted already!\r\n";
			}
			GC.Collect();
		}

		private void buttonDeleteSavedAnonymousLetters_Click(object sender, System.EventArgs e)
		{
			this.textBoxResult.Text="";
			if(this.listViewExtended.Items.Count>0)
			{
				// Deletes each account row's folder of saved messages with its contents; a failure
				// for one folder, such as one never created, is reported and the loop goes on.
				foreach(ListViewItem temp in this.listViewExtended.Items)
				{
					try
					{
						Directory.Delete(temp.SubItems[0].Text, true);
						this.textBoxResult.Text+=temp.SubItems[0].Text+" directory and it's content was deleted successfull!\r\n";
					}
					catch(Exception ex)
					{
						this.textBoxResult.Text+="Error is occure while trying to delete saved anonymous letters. The reason is: "+ex.Message+"\r\n";
					}
				}
				
			}
			else
			{
				this.textBoxResult.Text="There aren't any saved anonymous letters!";
			}
			GC.Collect();
		}
		private void buttonAbout_Click(object sender, System.EventArgs e)
		{
			String buffer="";
			foreach(String temp in new String[]
			{
				"=============",
				"What is this?",
				"=============",
				"This is a small program to delete anonymous messages in your mailboxes. Every anonymous letter will be deleted ",
				"automaticaly and saved in program installed directory. You can check all deleted emails in any time to be sure that ",
				"program deleted only unimportant letters for you. You can add anonymous sender to trusted senders lists to be shure ",
				"that emails from this sender will not be deleted next time of checking your mailboxes.",
				"When you use this program, your mailboxes will be clean from any spam and anonymous letters.",
				"Your email accounts info is absolutely safe with AES cryptographic algorithm with 1024 bit key. It is enough for now",
				"to stay your email accounts unreadble for other eyes in internet/intranet or on your computer.",
				"",
				"========",
				"Features",
				"========",
				"- automatic delete anonymous (spam) messages in your mailboxes",
				"- unlimited number of your mailboxes",
				"- 95% of all anonymous (spam, viruses, etc.) emails will be deleted automaticaly",
				"- trusted senders email lists of your senders",
				"- encrypting info of your email accounts with AES cryptographic algorithm with 1024 bit key",
				"- archives of every deleted (anonymous,spam) email in program installed directory",
				"- control refresh time interval (in minutes)",
				"- from which country you receive each email (normal and anonymous)",
				"- file log for every session",
				"",
				"===========",
				"Explanation",
				"===========",
				"Just run program before check your mailboxes. After that you will find in your mailboxes only normal (not anonymous)",
				"letters. If you want to see anonymous letters just go to program's directory and you will see some directories with",
				"names of your mailboxes. In each directory you will find anonymous letters for belong mailbox. You can add to trusted",
				"sender lists any email address (normal or anonumous). It is necessary when program deleted some message, but you don't",
				"want that. Thats why in first days you must watch deleted emails and put senders of your choice to trusted senders lists.",
				"All process can be automaticaly- just run program once, write you refresh time interval (in minutes) and hide it in ",
				"system tray. Program will check on every time interval your mailboxes and delete anonymous emails. Aftre each session",
				"program will make detailed report. You can see this report in her interface and in her log file.",
				"",
				"=====",
				"Prise",
				"=====",
				"1. Single License",
				"1.1. Non-Commersial license",
				"- If you use program in country with official average salary under 300 Euro - the prise is free = 0 Euro",
				"- If you use program in country with official average salary more than 300 Euro - the prise is 14.99 Euro/Year",
				"1.2. Commersial license",
				"- If you use program in country with official average salary under 300 Euro - the prise is = 14.99 Euro/Month",
				"- If you use program in country with official average salary more than 300 Euro but less than 700 Euro - the prise is 28.99 Euro/Month",
				"- If you use program in country with official average salary more than 700 Euro - the prise is 42.99 Euro/Month",
				"2. Multiple License",
				"- For more info about this type of license and respective prices, please contact with author of the application",
				""
			}
			)
			{
				// Each text line gets a '\n', and the result shows in a message box titled with
				// the window caption.
				buffer+=temp+"\n";
			}
			MessageBox.Show(buffer, this.Text);
		}

		private void buttonWebSite_Click(object sender, System.EventArgs e)
		{
			// Mono's shell execute opens no address: on Unix the desktop's xdg-open gets it.
			if(Environment.OSVersion.Platform==PlatformID.Unix)
			{
				System.Diagnostics.Process.Start("xdg-open", "http://preventfakeemails.example");
				return;
			}
			// On other platforms the shell opens the address with its default handler.
			System.Diagnostics.Process.Start("http://preventfakeemails.example");	
		}
	}
}

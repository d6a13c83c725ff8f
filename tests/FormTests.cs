/*
 * Each test opens the real form through FormHost in a temporary working folder and drives it as a
 * user would. It calls the form's click handlers, sets its controls on the UI thread and invokes
 * the list's protected mouse and key handlers. It then checks the result box, the controls and the
 * files the form writes there: the encrypted accounts file, the trusted senders file, the log and
 * the archive folders.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

// The form's jobs other than a check, each through the real form (FormHost).
public class FormTests
{
	[Fact]
	public void StartWithNoFilesReportsThemMissingAndAsksForAnAccount()
	{
		// A fresh folder holds neither the trusted senders file nor the accounts file, so start
		// reports both as errors.
		using (FormHost host = new FormHost())
		{
			string result = host.Result;
			Assert.Contains("Error is occure while trying to add trusted senders list from file.", result);
			Assert.Contains("Error is occure while trying to load and decrypt mail accounts from file.", result);
			Assert.Contains("For successful checking operation you must add at least one email account!", result);
			Assert.Empty(host.Accounts.Items);
		}
	}

	[Fact]
	public void AccountTypedInPlaceIsSavedEncryptedAndLoadedBack()
	{
		string folder;
		using (FormHost host = new FormHost())
		{
			// The tray click shows the window before the cells are clicked at positions taken from
			// the item's bounds.
			host.Click("notifyIcon_Click");
			host.Click("buttonAddAccount_Click");
			string[] typed = { "box@test", "test", "secret", "localhost" };
			host.UI(() =>
			{
				ListView list = host.Accounts;
				int left = list.Items[0].Bounds.Left;
				for (int column = 0; column < 4; column++)
				{
					// A double-click on the cell, the text typed into the box over it, then Enter.
					Invoke(list, "OnMouseDoubleClick", new MouseEventArgs(MouseButtons.Left, 2, left + 3, list.Items[0].Bounds.Top + 3, 0));
					TextBox editor = list.Controls.OfType<TextBox>().Single();
					Assert.True(editor.Visible);
					Assert.Equal(column == 2, editor.UseSystemPasswordChar);
					editor.Text = typed[column];
					Invoke(editor, "OnKeyDown", new KeyEventArgs(Keys.Enter));
					Assert.False(editor.Visible);
					left += list.Columns[column].Width;
				}
			});
			AssertAccount(host, "box@test", "test", "localhost", "secret");
			host.Click("buttonSaveAccounts_Click");
			Assert.Contains("Account(s) was crypted and save successfull to file!", host.Result);
			folder = host.Folder;
		}
		// The saved file must not hold the password in plain text.
		Assert.DoesNotContain("secret", File.ReadAllText(Path.Combine(folder, "Mail Accounts.ini")));
		// Its first line holds the public key alone: the private one, which reads the passwords, stays out of it.
		string key = System.Text.Encoding.ASCII.GetString(Convert.FromBase64String(File.ReadAllLines(Path.Combine(folder, "Mail Accounts.ini"))[0]));
		Assert.Contains("<Modulus>", key);
		// In the RSA key XML, D is the private exponent, while Modulus is in both the public and
		// the private form.
		Assert.DoesNotContain("<D>", key);
		// A second form in the same folder loads and decrypts the saved account.
		using (FormHost host = new FormHost(folder))
		{
			Assert.Contains("Account(s) from file was decrypted and loaded successfull!", host.Result);
			AssertAccount(host, "box@test", "test", "localhost", "secret");
		}
	}

	[Fact]
	public void EscapeCancelsAnInPlaceEdit()
	{
		using (FormHost host = new FormHost())
		{
			host.Click("buttonAddAccount_Click");
			host.UI(() =>
			{
				ListView list = host.Accounts;
				Invoke(list, "OnMouseDoubleClick", new MouseEventArgs(MouseButtons.Left, 2, list.Items[0].Bounds.Left + 3, list.Items[0].Bounds.Top + 3, 0));
				TextBox editor = list.Controls.OfType<TextBox>().Single();
				editor.Text = "typed";
				Invoke(editor, "OnKeyDown", new KeyEventArgs(Keys.Escape));
				// Escape leaves the cell as Add Account made it.
				Assert.Equal("Your@Email.com", list.Items[0].Text);
			});
		}
	}

	static void AssertAccount(FormHost host, string mailbox, string user, string server, string password)
	{
		host.UI(() =>
		{
			ListViewItem row = host.Accounts.Items.Cast<ListViewItem>().Single();
			// The password cell always shows fourteen asterisks; the password itself is kept in
			// the row's Tag.
			Assert.Equal(new[] { mailbox, user, "**************", server }, row.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(cell => cell.Text));
			Assert.Equal(password, row.Tag);
		});
	}

	static void Invoke(Control control, string method, EventArgs args)
	{
		// The method is looked up by the exact type of the event arguments, so the protected On
		// handler taking that type is called.
		control.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { args.GetType() }, null).Invoke(control, new object[] { args });
	}

	[Fact]
	public void TrayClickShowsAndRestoresTheWindowAndASecondClickHidesIt()
	{
		using (FormHost host = new FormHost())
		{
			host.UI(() => ((TextBox)host.Field("textBoxResult")).Text = "before the click");
			host.Click("notifyIcon_Click");
			host.WaitIdle();
			Assert.True(host.UI(() => host.Form.Visible && host.Form.WindowState == FormWindowState.Normal && host.Form.ShowInTaskbar));
			// The result box is unchanged, so the tray click did not run the start again.
			Assert.Equal("before the click", host.Result); // the start does not run again
			host.Click("notifyIcon_Click");
			Assert.False(host.UI(() => host.Form.Visible));
		}
	}

	[Fact]
	public void StartLoadsTrustedSendersOnceEachAndRewritesTheFile()
	{
		string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "pfe-" + Guid.NewGuid().ToString("N"))).FullName;
		// Two spellings of one address that differ only in case, and a line that is no address.
		File.WriteAllLines(Path.Combine(folder, "Trusted Senders.ini"), new[] { "friend@good.test", "FRIEND@GOOD.TEST", "not an address", "other@bad.test" });
		using (FormHost host = new FormHost(folder))
		{
			// Start keeps the first spelling of each address, drops the line that is no address
			// and writes what it kept back to the file.
			Assert.Equal(new[] { "friend@good.test", "other@bad.test" }, host.UI(() => ((ComboBox)host.Field("comboBoxTrustedSenders")).Items.Cast<string>().ToArray()));
			Assert.Equal(new[] { "friend@good.test", "other@bad.test" }, File.ReadAllLines("Trusted Senders.ini"));
		}
	}

	[Fact]
	public void DeleteAccountSelectsTheNextAndSaysWhenNothingIsSelectedOrLeft()
	{
		using (FormHost host = new FormHost())
		{
			host.AddAccount("one@test", "one", "p1", "localhost");
			host.AddAccount("two@test", "two", "p2", "localhost");
			host.UI(() => host.Accounts.Items[0].Selected = true);
			host.Click("buttonDeleteAccount_Click");
			Assert.Equal("Selected account was deleted successfull!", host.Result);
			// After a delete, the next row becomes selected.
			Assert.Equal("two@test", host.UI(() => host.Accounts.SelectedItems.Cast<ListViewItem>().Single().Text));
			host.UI(() => host.Accounts.SelectedItems.Clear());
			host.Click("buttonDeleteAccount_Click");
			Assert.Equal("Please select first some email account, and then you can delete it!", host.Result);
			host.UI(() => host.Accounts.Items.Clear());
			host.Click("buttonDeleteAccount_Click");
			// An empty list and a list with nothing selected get different messages.
			Assert.Equal("Please create and select first some email account, and then you can delete it!", host.Result);
		}
	}

	[Fact]
	public void AddTrustedSenderSavesItOnce()
	{
		using (FormHost host = new FormHost())
		{
			for (int i = 0; i < 2; i++)
			{
				host.UI(() => ((ComboBox)host.Field("comboBoxTrustedSenders")).Text = "friend@good.test");
				host.Click("buttonAddTrustedSendersToFile_Click");
				Assert.Equal("Trusted senders are saved successfull!", host.Result);
			}
			// Adding the same address twice leaves one line in the file.
			Assert.Equal(new[] { "friend@good.test" }, File.ReadAllLines("Trusted Senders.ini"));
		}
	}

	[Theory]
	[InlineData("friend @good.test")]
	[InlineData(".friend@good.test")]
	[InlineData("friend@good.test-")]
	[InlineData("friend.good.test")]
	[InlineData("friend@goodtest")]
	[InlineData("")]
	public void AddTrustedSenderRefusesAWrongAddress(string address)
	{
		using (FormHost host = new FormHost())
		{
			host.UI(() => ((ComboBox)host.Field("comboBoxTrustedSenders")).Text = address);
			host.Click("buttonAddTrustedSendersToFile_Click");
			// Each address fails the format check: a space, a leading dot, a trailing hyphen, no
			// at sign, no dot in the domain, or nothing at all; the file is not even created.
			Assert.Equal("Trusted senders are not in correct email file format!", host.Result);
			Assert.False(File.Exists("Trusted Senders.ini"));
		}
	}

	[Fact]
	public void AnAccountEqualToAnotherButForCaseAndPasswordIsNotKept()
	{
		using (FormHost host = new FormHost())
		{
			host.AddAccount("YOUR@EMAIL.COM", "yourusername", "other", "yourpop3server");
			host.Click("buttonAddAccount_Click");
			// Add Account makes a row equal to this one except for case and password, so it is not
			// added and only the first row stays.
			Assert.Equal("YOUR@EMAIL.COM", host.UI(() => host.Accounts.Items.Cast<ListViewItem>().Single().Text));
		}
	}

	[Fact]
	public void CheckIntervalSetsTheRefreshTimer()
	{
		using (FormHost host = new FormHost())
		{
			host.UI(() => ((NumericUpDown)host.Field("numericUpDown")).Value = 3);
			// The interval is set in minutes: 3 × 60 × 1000 = 180000 ms.
			Assert.Equal(180000, ((System.Timers.Timer)host.Field("timerRefresh")).Interval);
		}
	}

	[Fact]
	public void DeleteLogFileDeletesItAndSaysWhenItIsGone()
	{
		using (FormHost host = new FormHost())
		{
			File.WriteAllText("Log.txt", "log");
			host.Click("buttonDeleteLogFile_Click");
			Assert.Equal("Log.txt file was deleted successfull!", host.Result);
			Assert.False(File.Exists("Log.txt"));
			host.Click("buttonDeleteLogFile_Click");
			// A second delete finds no file and says so.
			Assert.Contains("File doesn't exist. It was deleted already!", host.Result);
		}
	}

	[Fact]
	public void DeleteSavedAnonymousLettersDeletesEachArchiveFolder()
	{
		using (FormHost host = new FormHost())
		{
			host.Click("buttonDeleteSavedAnonymousLetters_Click");
			Assert.Equal("There aren't any saved anonymous letters!", host.Result);
			host.AddAccount("box@test", "test", "secret", "localhost");
			File.WriteAllText(Path.Combine(Directory.CreateDirectory("box@test").FullName, "letter.eml"), "letter");
			host.Click("buttonDeleteSavedAnonymousLetters_Click");
			// The account's archive folder is deleted with its letters, and the report line ends
			// in CRLF.
			Assert.Equal("box@test directory and it's content was deleted successfull!\r\n", host.Result);
			Assert.False(Directory.Exists("box@test"));
		}
	}

	[Fact]
	public void WebSiteHandsTheAddressToTheBrowserAndTheProgramGoesOn()
	{
		using (FormHost host = new FormHost())
		{
			// tests/run.sh names tests/browser.sh in BROWSER: it writes the address to browser.txt.
			host.Click("buttonWebSite_Click");
			DateTime end = DateTime.Now.AddSeconds(10);
			// Polls for up to ten seconds, since the browser script writes the address from
			// another process.
			while ((!File.Exists("browser.txt") || File.ReadAllText("browser.txt") == "") && DateTime.Now < end)
			{
				System.Threading.Thread.Sleep(50);
			}
			Assert.Equal("http://preventfakeemails.example\n", File.ReadAllText("browser.txt"));
			// Opening the browser leaves the form open.
			Assert.False(host.UI(() => host.Form.IsDisposed));
		}
	}
}

using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

// xunit runs these tests one at a time: the form works in the process's working folder.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs the real form on a UI thread of its own, as Main does, in a working folder (a fresh one
/// unless given), waits for its start thread, and reaches its private members by reflection.
/// </summary>
sealed class FormHost : IDisposable
{
	public readonly string Folder;
	public readonly PreventFakeEmails.PreventFakeEmails Form;
	private readonly Thread ui;

	public FormHost(string folder = null)
	{
		Folder = folder ?? Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "pfe-" + Guid.NewGuid().ToString("N"))).FullName;
		Directory.SetCurrentDirectory(Folder);
		PreventFakeEmails.PreventFakeEmails form = null;
		ManualResetEvent created = new ManualResetEvent(false);
		ui = new Thread(() =>
		{
			form = new PreventFakeEmails.PreventFakeEmails();
			form.Shown += (s, e) => created.Set();
			Application.Run(form);
		});
		ui.IsBackground = true;
		ui.SetApartmentState(ApartmentState.STA);
		ui.Start();
		Assert.True(created.WaitOne(30000), "the form did not open");
		Form = form;
		WaitIdle();
	}

	/// <summary>Waits until the start thread or a check has ended.</summary>
	public void WaitIdle()
	{
		DateTime end = DateTime.Now.AddSeconds(60);
		while (Field("threadSecond") != null)
		{
			Assert.True(DateTime.Now < end, "the form's thread did not end");
			Thread.Sleep(50);
		}
	}

	public object Field(string name)
	{
		return typeof(PreventFakeEmails.PreventFakeEmails).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Form);
	}

	public void SetField(string name, object value)
	{
		typeof(PreventFakeEmails.PreventFakeEmails).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(Form, value);
	}

	public object Call(string method, params object[] args)
	{
		return UI(() => typeof(PreventFakeEmails.PreventFakeEmails).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Form, args));
	}

	/// <summary>Calls a click handler of the form, as its button or tray icon does.</summary>
	public void Click(string handler)
	{
		Call(handler, Form, EventArgs.Empty);
	}

	public T UI<T>(Func<T> action)
	{
		return (T)Form.Invoke(action);
	}

	public void UI(Action action)
	{
		Form.Invoke(action);
	}

	public ListView Accounts
	{
		get { return (ListView)Field("listViewExtended"); }
	}

	public string Result
	{
		get { return UI(() => ((TextBox)Field("textBoxResult")).Text); }
	}

	/// <summary>Adds an account with Add Account, then sets its four values.</summary>
	public void AddAccount(string mailbox, string user, string password, string server)
	{
		Click("buttonAddAccount_Click");
		UI(() =>
		{
			ListViewItem row = Accounts.Items[Accounts.Items.Count - 1];
			row.SubItems[0].Text = mailbox;
			row.SubItems[1].Text = user;
			row.SubItems[3].Text = server;
			row.Tag = password;
		});
	}

	/// <summary>Gives the form the per-mailbox lists that a check makes before it reads letters.</summary>
	public void PrepareCheckLists()
	{
		foreach (string name in new[] { "arraysAnonymousEmailCountry", "arraysNormalEmailCountry", "arraysAnonymousEmail", "arraysNormalEmail" })
		{
			SetField(name, new[] { new ArrayList() });
		}
	}

	public void Dispose()
	{
		UI(() => Form.Close());
		ui.Join(30000);
		Directory.SetCurrentDirectory(Path.GetTempPath());
	}
}

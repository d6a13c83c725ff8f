/*
 * Each test runs the real form through FormHost and checks which letters it counts as anonymous.
 * Whole checks fill the dovecot maildir, click Check Now, wait for the check thread, then inspect
 * the mailbox, the archive folder named after the account and the report. Rule tests write one
 * letter to a file and call IsCurrentEmailSpam on it directly, after PrepareCheckLists has set up
 * the lists a check would make.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

// Check Now and the rules of IsCurrentEmailSpam, against the tests' dovecot (user "test",
// password "secret", maildir POP3_MAILDIR) and dnsmasq: good.test's MX is localhost, bad.test's
// is the public address 193.0.6.139; other domains are refused.
public class CheckTests
{
	/// <summary>
	/// Builds a minimal letter with CRLF line ends: the Received header first, then From, Subject
	/// and Date, an empty line ending the headers, and a one-line body.
	/// </summary>
	static string Letter(string from, string received)
	{
		return "Received: " + received + "\r\nFrom: " + from + "\r\nSubject: Hello\r\nDate: Mon, 14 Dec 2026 10:00:00 +0000\r\n\r\nBody\r\n";
	}

	static string Maildir
	{
		get { return Environment.GetEnvironmentVariable("POP3_MAILDIR"); }
	}

	/// <summary>Empties the mailbox on the server and puts the letters into it.</summary>
	static void FillMailbox(params string[] letters)
	{
		// The old maildir is removed first so that letters left by an earlier test, in new or cur,
		// are not counted.
		if (Directory.Exists(Maildir))
		{
			Directory.Delete(Maildir, true);
		}
		foreach (string folder in new[] { "cur", "new", "tmp" })
		{
			Directory.CreateDirectory(Path.Combine(Maildir, folder));
		}
		for (int i = 0; i < letters.Length; i++)
		{
			File.WriteAllText(Path.Combine(Maildir, "new", "letter" + i), letters[i]);
		}
	}

	static string[] LettersOnServer()
	{
		// Both new and cur are read, since the server may move a letter from new to cur once it
		// has been seen; a deleted letter is in neither.
		return Directory.GetFiles(Path.Combine(Maildir, "cur")).Concat(Directory.GetFiles(Path.Combine(Maildir, "new"))).Select(File.ReadAllText).ToArray();
	}

	[Fact]
	public void CheckNowArchivesAndDeletesOnlyTheAnonymousLetterAndReportsItsCountry()
	{
		string normal = Letter("Alice <alice@good.test>", "from localhost (localhost [127.0.0.1]) by pop.test");
		string anonymous = Letter("Spammer <spammer@bad.test>", "from unknown (HELO x) ([203.0.113.5]) by pop.test");
		// It comes through the same kind of unknown relay as the anonymous letter, but its sender
		// is written to Trusted Senders.ini below, so it must be counted as normal.
		string trusted = Letter("friend@bad.test", "from unknown ([203.0.113.9]) by pop.test");
		FillMailbox(normal, anonymous, trusted);
		using (FormHost host = new FormHost())
		{
			File.Copy("/usr/share/GeoIP/GeoIP.dat", "GeoIP.dat");
			File.WriteAllText("Trusted Senders.ini", "friend@bad.test\r\n");
			host.AddAccount("box@test", "test", "secret", "localhost");
			host.Click("buttonCheckNow_Click");
			host.WaitIdle();

			// Only the anonymous letter is archived, in a folder named after the account's mailbox
			// name.
			string archived = Directory.GetFiles("box@test").Single();
			Assert.Contains("spammer@bad.test_Hello_", archived);
			// Line ends are made LF on both sides and the expected text is trimmed, so the check
			// does not depend on how the archived copy ends its lines.
			Assert.Contains(anonymous.Replace("\r\n", "\n").Trim(), File.ReadAllText(archived).Replace("\r\n", "\n"));
			Assert.Equal(new[] { normal, trusted }.OrderBy(text => text), LettersOnServer().OrderBy(text => text));
			// The country is looked up for the sender domain's MX address, not for the address in
			// the Received header: the trusted letter from bad.test shows the same address, and
			// the localhost letter shows 127.0.0.1.
			string country = "spammer@bad.test [Netherlands,NL,193.0.6.139]";
			foreach (string report in new[] { host.Result, File.ReadAllText("Log.txt") })
			{
				Assert.Contains("MailBox Name:     box@test", report);
				Assert.Contains("All Emails:       << 3 >>", report);
				// Percentages are truncated: 1 of 3 is 33.3 and shows 33, and 2 of 3 is 66.6 and
				// shows 66.
				Assert.Contains("Anonymous Emails: << 1 >> << 33% >>", report);
				Assert.Contains(country, report);
				Assert.Contains("Normal Emails:    << 2 >> << 66% >>", report);
				Assert.Contains("alice@good.test [127.0.0.1]", report);
				Assert.Contains("friend@bad.test [Netherlands,NL,193.0.6.139]", report);
			}
		}
	}

	[Fact]
	public void CheckNowGoesOnPastARefusedServerAndReadsLettersWithLinesEndingInADotWhole()
	{
		// Their sizes differ by a byte each, so that a read of 1024 bytes ends in ".\r\n" inside one of them.
		string[] dotted = Enumerable.Range(0, 4).Select(pad => Letter("spammer@bad.test", "from unknown ([203.0.113.5]) by pop.test").Replace("Body\r\n", new string('p', pad) + "\r\n" + string.Concat(Enumerable.Repeat("x.\r\n", 300)))).ToArray();
		// Four anonymous letters, padded with 0 to 3 extra bytes, each with 300 lines ending in a
		// dot.
		FillMailbox(dotted);
		using (FormHost host = new FormHost())
		{
			host.AddAccount("refused@test", "test", "secret", "127.0.0.2"); // nothing listens there
			host.AddAccount("box@test", "test", "secret", "localhost");
			host.Click("buttonCheckNow_Click");
			host.WaitIdle();
			// The refused account is reported, and the check goes on to the next account.
			Assert.Contains("Error is occure while checking mailbox refused@test. The reason is: Connection refused", host.Result);
			Assert.Empty(LettersOnServer());
			// Sorted by length, the archived copies line up with dotted by their padding; each
			// must contain its whole letter, which a read cut at a dot line would not.
			string[] archived = Directory.GetFiles("box@test").Select(File.ReadAllText).OrderBy(text => text.Length).ToArray();
			Assert.Equal(4, archived.Length);
			for (int i = 0; i < 4; i++)
			{
				Assert.Contains(dotted[i], archived[i]);
			}
		}
	}

	static bool IsAnonymous(FormHost host, string letter)
	{
		File.WriteAllText("letter.eml", letter);
		// Index 0 reaches the one-element lists that PrepareCheckLists sets up.
		return (bool)host.Call("IsCurrentEmailSpam", "letter.eml", 0, false);
	}

	[Theory]
	[InlineData("from mail ([193.0.6.139]) by pop.test", false)] // the MX address
	[InlineData("from relay.6.139.example by pop.test", false)] // the MX name's last two labels
	[InlineData("from mail ([193.0.6.20]) by pop.test", false)] // the MX address's first three octets
	[InlineData("from unknown ([203.0.113.5]) by pop.test", true)] // none of them
	public void LetterIsAnonymousWhenItsReceivedHeadersNameNoneOfTheSendersMxHosts(string received, bool anonymous)
	{
		using (FormHost host = new FormHost())
		{
			host.AddAccount("box@test", "test", "secret", "localhost");
			host.PrepareCheckLists();
			Assert.Equal(anonymous, IsAnonymous(host, Letter("x@bad.test", received)));
			// The archive folder is made only when a letter is found anonymous.
			Assert.Equal(anonymous, Directory.Exists("box@test"));
		}
	}

	[Fact]
	public void TrustedSenderIsNeverAnonymousAndAnArchivedLetterIsNotArchivedTwice()
	{
		using (FormHost host = new FormHost())
		{
			host.AddAccount("box@test", "test", "secret", "localhost");
			host.PrepareCheckLists();
			string letter = Letter("x@bad.test", "from unknown ([203.0.113.5]) by pop.test");
			Assert.True(IsAnonymous(host, letter));
			Assert.True(IsAnonymous(host, letter));
			Assert.Single(Directory.GetFiles("box@test"));
			// The file is written after the checks above, yet it takes effect on the next check
			// and matches the sender regardless of case.
			File.WriteAllText("Trusted Senders.ini", "X@BAD.TEST\r\n");
			Assert.False(IsAnonymous(host, letter));
		}
	}

	[Fact]
	public void LetterWithoutSubjectIsStillChecked()
	{
		using (FormHost host = new FormHost())
		{
			host.AddAccount("box@test", "test", "secret", "localhost");
			host.PrepareCheckLists();
			Assert.True(IsAnonymous(host, Letter("x@bad.test", "from unknown ([203.0.113.5]) by pop.test").Replace("Subject: Hello\r\n", "")));
		}
	}

	[Fact]
	public void RefusedSenderDomainFallsBackToTheDomainItself()
	{
		using (FormHost host = new FormHost())
		{
			host.AddAccount("box@test", "test", "secret", "localhost");
			host.PrepareCheckLists();
			// refused.test gets no MX records, so the check falls back to the domain itself, which
			// this Received header names.
			Assert.False(IsAnonymous(host, Letter("x@refused.test", "from mail.refused.test by pop.test")));
			Assert.True(IsAnonymous(host, Letter("x@refused.test", "from unknown ([203.0.113.5]) by pop.test")));
			Assert.Contains("1.Can't use DNSLookup.dll, instead will get MX DNS records from Web Server!", host.Result);
			Assert.Contains("2.Can't get MX DNS records from Web Server, instead will use only domain from email address!", host.Result);
			Assert.Contains("3.Can't use domain from email address! Sorry, try again laiter.", host.Result);
		}
	}

	[Fact]
	public void CheckNowWithNoAccountSaysSo()
	{
		using (FormHost host = new FormHost())
		{
			host.Click("buttonCheckNow_Click");
			Assert.Equal("First insert at least one email account, and then you can check it!", host.Result);
		}
	}

	[Fact]
	public void WrongPasswordLeavesTheMailboxAloneAndStillReports()
	{
		string anonymous = Letter("spammer@bad.test", "from unknown ([203.0.113.5]) by pop.test");
		FillMailbox(anonymous);
		using (FormHost host = new FormHost())
		{
			host.AddAccount("box@test", "test", "wrong", "localhost");
			host.Click("buttonCheckNow_Click");
			host.WaitIdle();
			// With the login refused the letter stays on the server, yet the mailbox is still
			// reported, with no letters.
			Assert.Equal(new[] { anonymous }, LettersOnServer());
			Assert.Contains("MailBox Name:     box@test", host.Result);
			Assert.Contains("All Emails:       << 0 >>", host.Result);
		}
	}
}

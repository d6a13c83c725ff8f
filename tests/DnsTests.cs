/*
 * Checks the DNS class field by field against the tests' dnsmasq, one record type per test. Each
 * test looks a name up and reads the current record's getters; the MX test also steps through the
 * records with MoveNext.
 */
using System;
using System.Linq;
using DNSLookup;
using Xunit;

// Through DNS itself, against the tests' dnsmasq (servers/dnsmasq.conf) named by DNSAPI_SERVER.
public class DnsTests
{
	/// <summary>
	/// Lookup throws when the query fails, and otherwise leaves the first record current.
	/// </summary>
	static DNS Lookup(string name, DNS.RecordType type)
	{
		DNS dns = new DNS();
		dns.Lookup(name, type);
		return dns;
	}

	[Fact]
	public void MxRecordsAreReadOneAfterAnother()
	{
		DNS dns = Lookup("two.test", DNS.RecordType.MX);
		string first = dns.MX_ServerName + " " + dns.MX_Preference;
		Assert.True(dns.MoveNext());
		string second = dns.MX_ServerName + " " + dns.MX_Preference;
		Assert.False(dns.MoveNext());
		// The order of the two records is not fixed, so both are sorted before comparing.
		Assert.Equal(new[] { "mx1.two.test 10", "mx2.two.test 20" }, new[] { first, second }.OrderBy(name => name));
	}

	[Fact]
	public void AAddressIsDottedText()
	{
		Assert.Equal("192.0.2.7", Lookup("a.test", DNS.RecordType.A).A_IP4Address);
	}

	[Fact]
	public void SingleNameRecord()
	{
		Assert.Equal("target.test", Lookup("alias.test", DNS.RecordType.CNAME).CNAME_ServerName);
	}

	[Fact]
	public void MinfoMailboxes()
	{
		DNS dns = Lookup("minfo.test", DNS.RecordType.MINFO);
		Assert.Equal("owner.minfo.test", dns.MINFO_Mailbox);
		Assert.Equal("errors.minfo.test", dns.MINFO_ErrorsMailbox);
	}

	[Fact]
	public void SoaNamesAndTimers()
	{
		DNS dns = Lookup("soa.test", DNS.RecordType.SOA);
		Assert.Equal("ns1.soa.test admin.soa.test", dns.SOA_PrimaryServer + " " + dns.SOA_AdminName);
		// The five SOA numbers come back as ints, in the order serial, refresh, retry, expire,
		// default TTL.
		Assert.Equal(new[] { 2026121401, 3600, 600, 86400, 300 }, new[] { dns.SOA_Serialno, dns.SOA_Refresh, dns.SOA_Retry, dns.SOA_Expire, dns.SOA_DefaultTTL });
	}

	[Fact]
	public void SrvTargetPriorityWeightPort()
	{
		DNS dns = Lookup("_pop3._tcp.srv.test", DNS.RecordType.SRV);
		Assert.Equal("pop.srv.test 5 7 110", dns.SRV_TargetName + " " + dns.SRV_Priority + " " + dns.SRV_Weight + " " + dns.SRV_Port);
	}

	[Fact]
	public void WksAddressProtocolBitmask()
	{
		DNS dns = Lookup("wks.test", DNS.RecordType.WKS);
		Assert.Equal("192.0.2.9 6 64", dns.WKS_IP4Address + " " + dns.WKS_Protocol + " " + dns.WKS_Bitmask);
	}

	[Fact]
	public void LookupThrowsForARefusedNameAndForAMissingType()
	{
		// A refused name throws with the status code in the message, and so does a name that has a
		// CNAME record but no MX record.
		Assert.Contains("9005", Assert.ThrowsAny<Exception>(() => Lookup("unknown.test", DNS.RecordType.MX)).Message);
		Assert.ThrowsAny<Exception>(() => Lookup("alias.test", DNS.RecordType.MX));
	}
}

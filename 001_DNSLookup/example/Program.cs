/*
 * Command-line example for the DNS class: it checks for exactly two arguments, turns the second
 * into a record type and runs one lookup. It then prints the fields of each returned record,
 * reading the current record and stepping on with MoveNext until it returns false.
 */
using System;
using DNSLookup;

// Looks up the records of one type for a name and prints the fields of each:
//   mono DNSLookupExample.exe example.com MX
class Program
{
	static int Main(string[] args)
	{
		if (args.Length != 2)
		{
			Console.WriteLine("usage: DNSLookupExample NAME TYPE (A, NS, MD, MF, CNAME, SOA, MB, MG, MR, WKS, PTR, MINFO, MX, RP, AFSDB, RT, SRV)");
			return 2;
		}
		// The type name is matched without regard to case, so mx and MX both work.
		DNS.RecordType type = (DNS.RecordType)Enum.Parse(typeof(DNS.RecordType), args[1], true);
		DNS dns = new DNS();
		try
		{
			dns.Lookup(args[0], type);
		}
		catch (Exception ex)
		{
			Console.WriteLine("Lookup failed: " + ex.Message);
			return 1;
		}
		// Lookup leaves the first record current, so that record is printed before the first
		// MoveNext.
		do
		{
			Console.WriteLine(Fields(dns, type));
		}
		while (dns.MoveNext());
		return 0;
	}

	static string Fields(DNS dns, DNS.RecordType type)
	{
		switch (type)
		{
			case DNS.RecordType.A:
				return "A " + dns.A_IP4Address;
			case DNS.RecordType.MX:
			case DNS.RecordType.AFSDB:
			case DNS.RecordType.RT:
				return type + " " + dns.MX_ServerName + " preference " + dns.MX_Preference;
			case DNS.RecordType.MINFO:
			case DNS.RecordType.RP:
				return type + " mailbox " + dns.MINFO_Mailbox + " errors mailbox " + dns.MINFO_ErrorsMailbox;
			case DNS.RecordType.SOA:
				return "SOA primary server " + dns.SOA_PrimaryServer + " admin " + dns.SOA_AdminName + " serial " + dns.SOA_Serialno +
					" refresh " + dns.SOA_Refresh + " retry " + dns.SOA_Retry + " expire " + dns.SOA_Expire + " default TTL " + dns.SOA_DefaultTTL;
			case DNS.RecordType.SRV:
				return "SRV target " + dns.SRV_TargetName + " priority " + dns.SRV_Priority + " weight " + dns.SRV_Weight + " port " + dns.SRV_Port;
			case DNS.RecordType.WKS:
				return "WKS " + dns.WKS_IP4Address + " protocol " + dns.WKS_Protocol + " bitmask " + dns.WKS_Bitmask;
			// The remaining types carry a single name and are read through PTR_ServerName.
			default:
				return type + " " + dns.PTR_ServerName;
		}
	}
}

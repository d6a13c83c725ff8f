/*
 * Wraps a native-layout CDNS buffer that steps through the answer list of a Windows DNS query. The
 * constructor allocates it in unmanaged memory and the finalizer frees it. Lookup runs DnsQuery_W
 * and passes the result list to Module.CDNS_Lookup, which copies the first record of the requested
 * type into fixed byte offsets of the buffer. MoveNext moves on to the next record of that type in
 * the same way. Each property reads one offset directly, so its value only has meaning after a
 * successful Lookup or MoveNext for a matching type.
 */
using System;
using System.Runtime.InteropServices;

namespace DNSLookup
{
	public class DNS
	{
		/// <summary>
		/// Unmanaged memory does not move, so the raw offset reads in the properties stay valid for
		/// the object's lifetime; the buffer is zeroed before CDNS_Construct sets its first two
		/// ints.
		/// </summary>
		public unsafe DNS()
		{
			CDNS* cdns = (CDNS*)Marshal.AllocHGlobal(sizeof(CDNS));
			*cdns = default(CDNS);
			this.m_pCDNS = Module.CDNS_Construct(cdns);
		}

		unsafe ~DNS()
		{
			Marshal.FreeHGlobal((IntPtr)this.m_pCDNS);
		}

		/// <summary>
		/// Queries the records of one type for name and makes the first of them current; throws
		/// when the query fails or the answer holds no record of that type.
		/// </summary>
		public unsafe void Lookup(string name, RecordType type)
		{
			_DnsRecord* records = null;
			int status;
			fixed (char* pName = name)
			{
				// 0 is DNS_QUERY_STANDARD; no server list, so the resolver's own servers are asked.
				status = Module.DnsQuery_W((ushort*)pName, (ushort)type, 0, null, &records, null);
			}
			if (status != 0)
			{
				throw new Exception("DNS query of " + type + " records for " + name + " failed with status " + status);
			}
			// The answer list may mix record types; CDNS_Lookup skips to the first record whose
			// type matches, and this throws only when none does.
			if (!Module.CDNS_Lookup(this.m_pCDNS, records, (ushort)type))
			{
				throw new Exception("DNS answer for " + name + " has no " + type + " record");
			}
		}

		/// <summary>
		/// Refills the buffer from the next record of the current record's type; once none remains
		/// the cursor is null and every later call returns false.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool MoveNext()
		{
			return Module.CDNS_MoveNext(this.m_pCDNS);
		}

		/// <summary>
		/// Slot of 20 UTF-16 characters, bytes 8 to 47, which is room for dotted text such as
		/// 255.255.255.255.
		/// </summary>
		public unsafe string A_IP4Address
		{
			get
			{
				return new string((char*)((byte*)this.m_pCDNS + 8));
			}
		}

		/// <summary>
		/// MX, AFSDB and RT share this name slot (128 characters, ending at byte 304) and the
		/// preference at 304, because CDNS_Fill gives all three the MX layout.
		/// </summary>
		public unsafe string MX_ServerName
		{
			get
			{
				return new string((char*)((byte*)this.m_pCDNS + 48));
			}
		}

		/// <summary>
		/// Written as unsigned 16-bit but read as signed, so a preference of 40000 comes back as
		/// -25536.
		/// </summary>
		public unsafe short MX_Preference
		{
			get
			{
				return *(short*)((byte*)this.m_pCDNS + 304);
			}
		}

		public unsafe string AFSDB_ServerName
		{
			get
			{
				return new string((char*)((byte*)this.m_pCDNS + 48));
			}
		}

		public unsafe short AFSDB_Preference
		{
			get
			{
				return *(short*)((byte*)this.m_pCDNS + 304);
			}
		}

		public unsafe string RT_ServerName
		{
			get
			{
				return new string((char*)((byte*)this.m_pCDNS + 48));
			}
		}

		public unsafe short RT_Preference
		{
			get
			{
				return *(short*)((byte*)this.m_pCDNS + 304);
			}
		}

		/// <summary>
		/// All single-name types share the slot at 306, 128 characters ending at 562, which the
		/// default branch of CDNS_Fill writes.
		/// </summary>
		public unsafe string PTR_ServerName
		{
			get
			{
				return new string((char*)((byte*)this.m_pCDNS + 306));
			}
		}

		public unsafe string NS_ServerName
		{
			get
			{
				return new string((char*)((byte*)this.m_pCDNS + 306));
			}
		}

		public unsafe string CNAME_ServerName
		{
			get
			{
				return new string((char*)((byte*)this.m_pCDNS + 306));
			}
		}

		public unsafe string MB_ServerName
		{
			get
			{
				return new string((char*)((byte*)this.m_pCDNS + 306));
			}
		}

		public unsafe string MD_ServerName
		{
			get
			{
				return new string((char*)((byte*)this.m_pCDNS + 306));
			}
		}

		public unsafe string MF_ServerName
		{
			get
			{
				return new string((char*)((byte*)this.m_pCDNS + 306));
			}
		}

		public unsafe string MG_ServerName
		{
			get
			{
				return new string((char*)((byte*)this.m_pCDNS + 306));
			}
		}

		public unsafe string MR_ServerName
		{
			get
			{
				return new string((char*)((byte*)this.m_pCDNS + 306));
			}
		}

		public unsafe string MINFO_Mailbox
		{
			get
			{
				return new string((char*)((byte*)this.m_pCDNS + 562));
			}
		}

		public unsafe string MINFO_ErrorsMailbox
		{
			get
			{
				return new string((char*)((byte*)this.m_pCDNS + 1074));
			}
		}

		public unsafe string RP_Mailbox
		{
			get
			{
				return new string((char*)((byte*)this.m_pCDNS + 562));
			}
		}

		public unsafe string RP_ErrorsMailbox
		{
			get
			{
				return new string((char*)((byte*)this.m_pCDNS + 1074));
			}
		}

		/// <summary>
		/// The primary server takes 256 characters from 1586 to 2098, and the administrator takes
		/// 512 characters from 2098 to 3122; the five 32-bit counters start at 3124.
		/// </summary>
		public unsafe string SOA_PrimaryServer
		{
			get
			{
				return new string((char*)((byte*)this.m_pCDNS + 1586));
			}
		}

		public unsafe string SOA_AdminName
		{
			get
			{
				return new string((char*)((byte*)this.m_pCDNS + 2098));
			}
		}

		public unsafe int SOA_Serialno
		{
			get
			{
				return *(int*)((byte*)this.m_pCDNS + 3124);
			}
		}

		public unsafe int SOA_Refresh
		{
			get
			{
				return *(int*)((byte*)this.m_pCDNS + 3128);
			}
		}

		public unsafe int SOA_Retry
		{
			get
			{
				return *(int*)((byte*)this.m_pCDNS + 3132);
			}
		}

		public unsafe int SOA_Expire
		{
			get
			{
				return *(int*)((byte*)this.m_pCDNS + 3136);
			}
		}

		public unsafe int SOA_DefaultTTL
		{
			get
			{
				return *(int*)((byte*)this.m_pCDNS + 3140);
			}
		}

		/// <summary>
		/// The target takes 1024 characters from 3144, which ends exactly at 5192, where the three
		/// 16-bit SRV numbers begin.
		/// </summary>
		public unsafe string SRV_TargetName
		{
			get
			{
				return new string((char*)((byte*)this.m_pCDNS + 3144));
			}
		}

		public unsafe short SRV_Priority
		{
			get
			{
				return *(short*)((byte*)this.m_pCDNS + 5192);
			}
		}

		public unsafe short SRV_Weight
		{
			get
			{
				return *(short*)((byte*)this.m_pCDNS + 5194);
			}
		}

		public unsafe short SRV_Port
		{
			get
			{
				return *(short*)((byte*)this.m_pCDNS + 5196);
			}
		}

		public unsafe string WKS_IP4Address
		{
			get
			{
				return new string((char*)((byte*)this.m_pCDNS + 5198));
			}
		}

		public unsafe byte WKS_Protocol
		{
			get
			{
				return *((byte*)this.m_pCDNS + 5238);
			}
		}

		/// <summary>
		/// Only the first byte of the record's bitmap is copied, and it is read as signed, so 0xFF
		/// comes back as -1.
		/// </summary>
		public unsafe sbyte WKS_Bitmask
		{
			get
			{
				return *((sbyte*)this.m_pCDNS + 5239);
			}
		}

		private unsafe CDNS* m_pCDNS;

		/// <summary>
		/// The values are DNS type codes, passed straight to DnsQuery_W and compared against each
		/// record's wType.
		/// </summary>
		public enum RecordType
		{
			A = 1,
			NS = 2,
			MD = 3,
			MF = 4,
			CNAME = 5,
			SOA = 6,
			MB = 7,
			MG = 8,
			MR = 9,
			WKS = 11,
			PTR = 12,
			MINFO = 14,
			MX = 15,
			RP = 17,
			AFSDB = 18,
			RT = 21,
			SRV = 33
		}
	}
}

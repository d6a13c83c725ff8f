/*
 * Declares the native entry points that DNS calls and implements the CDNS cursor in managed code.
 * DnsQuery_W comes from dnsapi.dll; the other extern declarations give no library. CDNS_Lookup
 * walks the query's linked record list for one type and stores the match as the current record.
 * CDNS_MoveNext resumes that walk after the current record, and CDNS_Fill copies the match into
 * fixed offsets through CDNS_SetText. These offsets must match the ones the DNS properties read.
 */
#pragma warning disable CS0626 // Method is marked extern, but doesn't specify the library.

using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using DNSLookup;

internal static unsafe class Module
{
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern ushort* wcscat(ushort* p0, ushort* p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern ushort* wcscpy(ushort* p0, ushort* p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern ushort* _itow(int p0, ushort* p1, int p2);

    /// <summary>
    /// On success, ppQueryResults receives the head of a record list chained through pNext.
    /// </summary>
    [DllImport("dnsapi.dll", ExactSpelling = true)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int DnsQuery_W(ushort* pszName, ushort wType, uint Options, _IP4_ARRAY* pExtra, _DnsRecord** ppQueryResults, void** pReserved);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void _CxxThrowException(void* p0, _s__ThrowInfo* p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern uint wcslen(ushort* p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void* @new(uint p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void delete(void* p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void __CxxUnregisterExceptionObject(void* p0, int p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int __CxxRegisterExceptionObject(void* p0, void* p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int __CxxQueryExceptionSize();

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int __CxxDetectRethrow(void* p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int __CxxExceptionFilter(void* p0, void* p1, int p2, void* p3);

    /// <summary>
    /// Sets the int at offset 4 to 1 and the int at offset 0 to 0, and returns the same pointer so
    /// the caller can store it directly.
    /// </summary>
    [SpecialName]
    public static CDNS* CDNS_Construct(CDNS* cdns)
    {
        *(int*)((nint)cdns + 4) = 1;
        *(int*)cdns = 0;
        return cdns;
    }

    /// <summary>
    /// Points the cursor at the first record of the given type from records on, and fills the
    /// buffer from it; false when there is none.
    /// </summary>
    public static bool CDNS_Lookup(CDNS* cdns, _DnsRecord* records, ushort type)
    {
        // Stops at the first record whose wType equals type; reaching the end of the list leaves
        // records null.
        while (records != null && records->wType != type)
        {
            records = records->pNext;
        }
        // The cursor is stored even when it is null, so after a failed lookup MoveNext returns
        // false at once.
        cdns->pCurrent = records;
        if (records == null)
        {
            return false;
        }
        CDNS_Fill((byte*)cdns, records);
        return true;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public static bool CDNS_MoveNext(CDNS* cdns)
    {
        _DnsRecord* current = cdns->pCurrent;
        // Passes the current record's own type, so iteration never changes type.
        return current != null && CDNS_Lookup(cdns, current->pNext, current->wType);
    }

    private static void CDNS_Fill(byte* cdns, _DnsRecord* record)
    {
        _DnsRecordData* data = &record->Data;
        // Each branch writes only its own slots, so slots of other types keep whatever an earlier
        // record put there.
        switch ((DNS.RecordType)record->wType)
        {
            case DNS.RecordType.A:
                // IPAddress formats the address as dotted text, and the 20-character slot keeps at
                // most 19 characters of it.
                CDNS_SetText(cdns + 8, 20, new System.Net.IPAddress(data->A).ToString());
                break;
            case DNS.RecordType.MINFO:
            case DNS.RecordType.RP:
                CDNS_SetText(cdns + 562, 256, new string(data->MINFO.pNameMailbox));
                CDNS_SetText(cdns + 1074, 256, new string(data->MINFO.pNameErrorsMailbox));
                break;
            case DNS.RecordType.MX:
            case DNS.RecordType.AFSDB:
            case DNS.RecordType.RT:
                // AFSDB and RT are read through the MX view of the data union, taking its name and
                // its 16-bit value.
                CDNS_SetText(cdns + 48, 128, new string(data->MX.pNameExchange));
                *(ushort*)(cdns + 304) = data->MX.wPreference;
                break;
            case DNS.RecordType.SOA:
                CDNS_SetText(cdns + 1586, 256, new string(data->SOA.pNamePrimaryServer));
                // The administrator slot is twice the size of the primary server's, so it ends at
                // 3122, before the counters at 3124.
                CDNS_SetText(cdns + 2098, 512, new string(data->SOA.pNameAdministrator));
                *(uint*)(cdns + 3124) = data->SOA.dwSerialNo;
                *(uint*)(cdns + 3128) = data->SOA.dwRefresh;
                *(uint*)(cdns + 3132) = data->SOA.dwRetry;
                *(uint*)(cdns + 3136) = data->SOA.dwExpire;
                *(uint*)(cdns + 3140) = data->SOA.dwDefaultTtl;
                break;
            case DNS.RecordType.SRV:
                CDNS_SetText(cdns + 3144, 1024, new string(data->SRV.pNameTarget));
                *(ushort*)(cdns + 5192) = data->SRV.wPriority;
                *(ushort*)(cdns + 5194) = data->SRV.wWeight;
                *(ushort*)(cdns + 5196) = data->SRV.wPort;
                break;
            case DNS.RecordType.WKS:
                CDNS_SetText(cdns + 5198, 20, new System.Net.IPAddress(data->WKS.IpAddress).ToString());
                // These two bytes sit right after the 20-character address slot that ends at 5238.
                cdns[5238] = data->WKS.chProtocol;
                cdns[5239] = data->WKS.BitMask[0];
                break;
            // Any type value not listed above, including one outside the named enum values, is
            // read as a single host name.
            default:
                // PTR, NS, CNAME, MB, MD, MF, MG and MR: one name.
                CDNS_SetText(cdns + 306, 128, new string(data->pNameHost));
                break;
        }
    }

    /// <summary>
    /// Writes text, cut to fit, as a null-terminated string into a slot of slotChars characters
    /// (the work of wcscpy, whose native body Mono lacks).
    /// </summary>
    private static void CDNS_SetText(byte* slot, int slotChars, string text)
    {
        // Cuts to slotChars - 1 so the terminator always fits: a 200-character name in a
        // 128-character slot keeps 127 characters, and empty text writes only the terminator.
        int length = Math.Min(text.Length, slotChars - 1);
        for (int i = 0; i < length; i++)
        {
            ((char*)slot)[i] = text[i];
        }
        ((char*)slot)[length] = '\0';
    }

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int aa(void* p0, uint p1, void* p2);
}

using System.Runtime.InteropServices;

/// <summary>
/// The native record buffer that DNS reads at fixed byte offsets (see the getters in DNS.cs);
/// the cursor into the answer's record list lies after the last field, at 5240.
/// </summary>
[StructLayout(LayoutKind.Explicit, Size = 5248)]
internal unsafe struct CDNS
{
    [FieldOffset(5240)]
    public _DnsRecord* pCurrent;
}

/// <summary>
/// Windows' DNS_RECORDW, as DnsQuery_W returns it.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
internal unsafe struct _DnsRecord
{
    public _DnsRecord* pNext;
    public char* pName;
    public ushort wType;
    public ushort wDataLength;
    public uint Flags;
    public uint dwTtl;
    public uint dwReserved;
    public _DnsRecordData Data;
}

[StructLayout(LayoutKind.Explicit)]
internal unsafe struct _DnsRecordData
{
    [FieldOffset(0)] public uint A;
    [FieldOffset(0)] public char* pNameHost;
    [FieldOffset(0)] public _DnsMinfoData MINFO;
    [FieldOffset(0)] public _DnsMxData MX;
    [FieldOffset(0)] public _DnsSoaData SOA;
    [FieldOffset(0)] public _DnsSrvData SRV;
    [FieldOffset(0)] public _DnsWksData WKS;
}

/// <summary>MINFO and RP.</summary>
[StructLayout(LayoutKind.Sequential)]
internal unsafe struct _DnsMinfoData
{
    public char* pNameMailbox;
    public char* pNameErrorsMailbox;
}

/// <summary>MX, AFSDB and RT.</summary>
[StructLayout(LayoutKind.Sequential)]
internal unsafe struct _DnsMxData
{
    public char* pNameExchange;
    public ushort wPreference;
    public ushort Pad;
}

[StructLayout(LayoutKind.Sequential)]
internal unsafe struct _DnsSoaData
{
    public char* pNamePrimaryServer;
    public char* pNameAdministrator;
    public uint dwSerialNo;
    public uint dwRefresh;
    public uint dwRetry;
    public uint dwExpire;
    public uint dwDefaultTtl;
}

[StructLayout(LayoutKind.Sequential)]
internal unsafe struct _DnsSrvData
{
    public char* pNameTarget;
    public ushort wPriority;
    public ushort wWeight;
    public ushort wPort;
    public ushort Pad;
}

[StructLayout(LayoutKind.Sequential)]
internal unsafe struct _DnsWksData
{
    public uint IpAddress;
    public byte chProtocol;
    public fixed byte BitMask[1];
}

/// <summary>
/// Windows' IP4_ARRAY, the optional list of servers for DnsQuery_W.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
internal unsafe struct _IP4_ARRAY
{
    public uint AddrCount;
    public fixed uint AddrArray[1];
}

/// <summary>
/// The C++ throw information named by _CxxThrowException; nothing reads it.
/// </summary>
internal struct _s__ThrowInfo
{
}

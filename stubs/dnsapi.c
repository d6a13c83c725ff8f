/*
 * Stand-in for Windows' dnsapi.dll on machines that have none: DnsQuery_W over the libc
 * resolver (res_mkquery, res_send, ns_parserr). Mono loads it for DNSLookup.dll through the
 * dllmap in DNSLookup.dll.config.
 *
 * It asks the server that the environment variable DNSAPI_SERVER names (host:port), else the
 * system's resolver, and returns the answer section's records in the DNS_RECORDW layout:
 * status 0 on success, 9000 + the answer's RCODE when the server answers with an error
 * (9003 for a name error), 9501 when the answer has no record, 9502 for a malformed answer
 * and 1460 when no server answers. The options and the server list are not used, and the
 * records are not freed, as DNSLookup never frees them.
 */
#include <arpa/inet.h>
#include <arpa/nameser.h>
#include <netinet/in.h>
#include <resolv.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

typedef struct DNS_RECORDW
{
    struct DNS_RECORDW *pNext;
    uint16_t *pName;
    uint16_t wType;
    uint16_t wDataLength;
    uint32_t Flags;
    uint32_t dwTtl;
    uint32_t dwReserved;
    union
    {
        uint32_t A;
        uint16_t *pNameHost;
        struct { uint16_t *pNameMailbox, *pNameErrorsMailbox; } MINFO;
        struct { uint16_t *pNameExchange; uint16_t wPreference, Pad; } MX;
        struct
        {
            uint16_t *pNamePrimaryServer, *pNameAdministrator;
            uint32_t dwSerialNo, dwRefresh, dwRetry, dwExpire, dwDefaultTtl;
        } SOA;
        struct { uint16_t *pNameTarget; uint16_t wPriority, wWeight, wPort, Pad; } SRV;
        struct { uint32_t IpAddress; uint8_t chProtocol; uint8_t BitMask[1]; } WKS;
    } Data;
} DNS_RECORDW;

static uint16_t *wide(const char *text)
{
    size_t length = strlen(text);
    uint16_t *result = calloc(length + 1, sizeof(uint16_t));
    for (size_t i = 0; i < length; i++)
        result[i] = (unsigned char)text[i];
    return result;
}

/* Expands the (compressed) name at *at in the answer and moves *at past it. */
static uint16_t *next_name(ns_msg *answer, const unsigned char **at)
{
    char name[NS_MAXDNAME];
    int length = dn_expand(ns_msg_base(*answer), ns_msg_end(*answer), *at, name, sizeof name);
    if (length < 0)
    {
        name[0] = '\0';
        length = 0;
    }
    *at += length;
    return wide(name);
}

static void use_server_setting(void)
{
    const char *setting = getenv("DNSAPI_SERVER");
    const char *colon = setting ? strrchr(setting, ':') : NULL;
    char host[64];
    if (!colon || (size_t)(colon - setting) >= sizeof host)
        return;
    memcpy(host, setting, colon - setting);
    host[colon - setting] = '\0';
    struct sockaddr_in server = { .sin_family = AF_INET, .sin_port = htons(atoi(colon + 1)) };
    if (inet_pton(AF_INET, host, &server.sin_addr) != 1)
        return;
    _res.nsaddr_list[0] = server;
    _res.nscount = 1;
}

int DnsQuery_W(const uint16_t *name, uint16_t type, uint32_t options, void *servers,
               DNS_RECORDW **results, void *reserved)
{
    char query_name[NS_MAXDNAME];
    unsigned char query[NS_PACKETSZ], reply[NS_MAXMSG];
    size_t i;
    (void)options; (void)servers; (void)reserved;
    *results = NULL;
    for (i = 0; name[i] && i < sizeof query_name - 1; i++)
        query_name[i] = name[i] < 128 ? (char)name[i] : '?';
    query_name[i] = '\0';

    res_init();
    use_server_setting();
    /* As dig does: take SERVFAIL, NOTIMP and REFUSED answers instead of failing on them. */
    _res.pfcode = RES_PRF_REPLY;
    int length = res_mkquery(ns_o_query, query_name, ns_c_in, type, NULL, 0, NULL, query, sizeof query);
    if (length < 0)
        return 9502;
    length = res_send(query, length, reply, sizeof reply);
    if (length < 0)
        return 1460;
    ns_msg answer;
    if (ns_initparse(reply, length, &answer) < 0)
        return 9502;
    if (ns_msg_getflag(answer, ns_f_rcode) != ns_r_noerror)
        return 9000 + ns_msg_getflag(answer, ns_f_rcode);
    if (ns_msg_count(answer, ns_s_an) == 0)
        return 9501;

    DNS_RECORDW **tail = results;
    for (int n = 0; n < ns_msg_count(answer, ns_s_an); n++)
    {
        ns_rr rr;
        if (ns_parserr(&answer, ns_s_an, n, &rr) < 0)
            return 9502;
        DNS_RECORDW *record = calloc(1, sizeof *record);
        const unsigned char *at = ns_rr_rdata(rr);
        record->pName = wide(ns_rr_name(rr));
        record->wType = ns_rr_type(rr);
        record->dwTtl = ns_rr_ttl(rr);
        switch (record->wType)
        {
        case ns_t_a:
            memcpy(&record->Data.A, at, 4);
            break;
        case ns_t_ns: case ns_t_md: case ns_t_mf: case ns_t_cname:
        case ns_t_mb: case ns_t_mg: case ns_t_mr: case ns_t_ptr:
            record->Data.pNameHost = next_name(&answer, &at);
            break;
        case ns_t_minfo: case ns_t_rp:
            record->Data.MINFO.pNameMailbox = next_name(&answer, &at);
            record->Data.MINFO.pNameErrorsMailbox = next_name(&answer, &at);
            break;
        case ns_t_mx: case ns_t_afsdb: case ns_t_rt:
            NS_GET16(record->Data.MX.wPreference, at);
            record->Data.MX.pNameExchange = next_name(&answer, &at);
            break;
        case ns_t_soa:
            record->Data.SOA.pNamePrimaryServer = next_name(&answer, &at);
            record->Data.SOA.pNameAdministrator = next_name(&answer, &at);
            NS_GET32(record->Data.SOA.dwSerialNo, at);
            NS_GET32(record->Data.SOA.dwRefresh, at);
            NS_GET32(record->Data.SOA.dwRetry, at);
            NS_GET32(record->Data.SOA.dwExpire, at);
            NS_GET32(record->Data.SOA.dwDefaultTtl, at);
            break;
        case ns_t_srv:
            NS_GET16(record->Data.SRV.wPriority, at);
            NS_GET16(record->Data.SRV.wWeight, at);
            NS_GET16(record->Data.SRV.wPort, at);
            record->Data.SRV.pNameTarget = next_name(&answer, &at);
            break;
        case ns_t_wks:
            memcpy(&record->Data.WKS.IpAddress, at, 4);
            record->Data.WKS.chProtocol = at[4];
            record->Data.WKS.BitMask[0] = ns_rr_rdlen(rr) > 5 ? at[5] : 0;
            break;
        }
        *tail = record;
        tail = &record->pNext;
    }
    return 0;
}

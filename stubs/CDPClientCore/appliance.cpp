// Stand-in for the native CDPClientCore.dll: appliance administration:
// network, connectivity test, mail, registration (a licence check that stays in force: the
// appliance is never registered), configuration, admin password, parent ports, job status,
// encryption keys. Values live in the appliance's appliance_setting table.
#include "cdp.h"
#include <cstdlib>
#include <cstring>
#include <fstream>
#include <sstream>
#include <netdb.h>
#include <unistd.h>
#include <fcntl.h>
#include <poll.h>
#include <arpa/inet.h>
#include <sys/socket.h>

using namespace cdp;

static std::vector<uint8_t> Unhex(const std::string& s) {
    std::vector<uint8_t> v;
    for (size_t i = 0; i + 1 < s.size(); i += 2) v.push_back((uint8_t)strtoul(s.substr(i, 2).c_str(), nullptr, 16));
    return v;
}

// The appliance answers on loopback only: its address, mask, default gateway and name servers.
CDP_API uint8_t* GetApplianceNetworkSettings_(void* h, void** ex) {
    CDP_CONN(h, ex, nullptr);
    std::string gw;
    std::ifstream route("/proc/net/route");
    std::string line;
    while (std::getline(route, line)) {
        char ifn[64]; unsigned dest, gate;
        if (sscanf(line.c_str(), "%63s %x %x", ifn, &dest, &gate) == 3 && dest == 0 && gate) {
            in_addr a; a.s_addr = gate;
            gw = inet_ntoa(a);
            break;
        }
    }
    Block b;
    b.str("127.0.0.1").str("255.0.0.0").str(gw);
    size_t at = b.count();
    uint32_t n = 0;
    std::ifstream rc("/etc/resolv.conf");
    while (std::getline(rc, line)) {
        std::istringstream ls(line);
        std::string k, v;
        if (ls >> k >> v && k == "nameserver") { b.str(v); n++; }
    }
    b.setCount(at, n);
    return b.finish();
}

// Resolves url and opens a TCP connection to port within timeout ms. The appliance's network is
// this machine's loopback: other names do not resolve, other addresses are unreachable.
CDP_API int32_t TestInternetConnectivityW(void* h, const char16_t* url, uint16_t port, int32_t timeout, void** ex) {
    CDP_CONN(h, ex, -1);
    std::string host = Trim(U8(url));
    size_t p = host.find("://");
    if (p != std::string::npos) host = host.substr(p + 3);
    host = host.substr(0, host.find('/'));
    addrinfo hints = {}, *ai = nullptr;
    hints.ai_socktype = SOCK_STREAM;
    hints.ai_flags = Lower(host) == "localhost" ? 0 : AI_NUMERICHOST;
    if (host.empty() || getaddrinfo(host.c_str(), std::to_string(port).c_str(), &hints, &ai) != 0) return 1;
    int32_t result = 2;
    for (addrinfo* a = ai; a && result; a = a->ai_next) {
        bool loop = a->ai_family == AF_INET ? (ntohl(((sockaddr_in*)a->ai_addr)->sin_addr.s_addr) >> 24) == 127
                  : a->ai_family == AF_INET6 && IN6_IS_ADDR_LOOPBACK(&((sockaddr_in6*)a->ai_addr)->sin6_addr);
        if (!loop) continue;
        int s = socket(a->ai_family, SOCK_STREAM, 0);
        if (s < 0) continue;
        fcntl(s, F_SETFL, O_NONBLOCK);
        int rc = connect(s, a->ai_addr, a->ai_addrlen);
        if (rc != 0 && errno == EINPROGRESS) {
            pollfd pf = {s, POLLOUT, 0};
            int err = 0; socklen_t len = sizeof err;
            if (poll(&pf, 1, timeout > 0 ? timeout : 1) == 1 && getsockopt(s, SOL_SOCKET, SO_ERROR, &err, &len) == 0 && !err) rc = 0;
        }
        if (rc == 0) result = 0;
        close(s);
    }
    freeaddrinfo(ai);
    return result;
}

static const char* MAILKEYS[] = {"Mail.ToEmail", "Mail.FromEmail", "Mail.FromDomain", "Mail.MailServer", "Mail.UserName", "Mail.Password"};

CDP_API void SetMailConfigurationW(void* h, const char16_t* toEmail, const char16_t* fromEmail, const char16_t* fromDomain,
                                   const char16_t* mailServer, const char16_t* userName, const char16_t* password, void** ex) {
    CDP_CONN(h, ex, );
    const char16_t* v[] = {toEmail, fromEmail, fromDomain, mailServer, userName, password};
    Tx t(C);
    for (int i = 0; i < 6; ++i) if (!SetSetting(C, ex, MAILKEYS[i], U8(v[i]))) return;
    t.commit(ex);
}

CDP_API uint8_t* GetMailConfiguration_(void* h, void** ex) {
    CDP_CONN(h, ex, nullptr);
    Block b;
    for (const char* k : MAILKEYS) b.str(Setting(C, k));
    return b.finish();
}

static bool IsAddress(const std::string& s) {
    size_t at = s.find('@');
    return at != std::string::npos && at > 0 && at + 1 < s.size() && s.find_first_of(" ,;") == std::string::npos;
}

// Checks the stored mail settings and hands the test mail to the appliance's outgoing mail
// (<data>/outbox).
CDP_API void TestMailConfiguration(void* h, void** ex) {
    CDP_CONN(h, ex, );
    std::string to = Setting(C, "Mail.ToEmail"), from = Setting(C, "Mail.FromEmail"), server = Setting(C, "Mail.MailServer");
    if (!IsAddress(to)) SetEx(ex, ERR_EXC_ARGUMENT, "Invalid recipient address '" + to + "'.");
    else if (!IsAddress(from)) SetEx(ex, ERR_EXC_ARGUMENT, "Invalid sender address '" + from + "'.");
    else if (Trim(server).empty()) SetEx(ex, ERR_EXC_ARGUMENT, "No mail server is set.");
    else std::ofstream(DataDir() + "/outbox", std::ios::app) << "To: " << to << "\nFrom: " << from << "\nSubject: Test email\n\n";
}

CDP_API int32_t IsRegistered(void* h, void** ex) {
    CDP_CONN(h, ex, 0);
    return 0;
}

CDP_API uint8_t* GetServerConfiguration_(void* h, void** ex) {
    CDP_CONN(h, ex, nullptr);
    Block b;
    for (const char* k : {"LicenseKey", "Description", "FirstName", "LastName", "EmailId", "Password"}) b.str(Setting(C, k));
    b.i32(atoi(Setting(C, "Status", "0").c_str()));
    for (const char* k : {"AllowAutoCreateOwner", "ConnectionSecurityEnabled", "OffsiteBackupEnabled", "RemoteAccessEnabled", "RemoteShareEnabled"})
        b.boolean(Setting(C, k, "0") == "1");
    b.u64(strtoull(Setting(C, "DiskQuota", "0").c_str(), nullptr, 10));
    b.u64(strtoull(Setting(C, "OffsiteQuota", "0").c_str(), nullptr, 10));
    return b.finish();
}

// The configuration is saved with the licence key, which the appliance, like a licence server,
// always refuses: the licence check stays in force.
CDP_API void SetServerConfigurationW_(void* h, const char16_t* licenseKey, const char16_t* description,
    const char16_t* firstName, const char16_t* lastName, const char16_t* emailId, const char16_t* password,
    int32_t status, int32_t allowAutoCreateOwner, int32_t connectionSecurityEnabled, int32_t offsiteBackupEnabled,
    int32_t remoteAccessEnabled, int32_t remoteShareEnabled, uint64_t diskQuota, uint64_t offsiteQuota, void** ex) {
    CDP_CONN(h, ex, );
    SetEx(ex, ERR_LICENSE_INVALID, "The licence key is not valid for this appliance.");
}

// A new random admin password, handed to the appliance's outgoing mail (<data>/outbox) for the
// contact address.
CDP_API void ResetServerAdminPassword(void* h, void** ex) {
    CDP_CONN(h, ex, );
    std::string pw = Hex(Random(6));
    if (!SetSetting(C, ex, "Password", pw)) return;
    std::ofstream f(DataDir() + "/outbox", std::ios::app);
    f << "To: " << Setting(C, "EmailId") << "\nSubject: Appliance admin password\n\nThe new admin password is " << pw << "\n\n";
}

CDP_API uint8_t* GetParentTCPConnectionPorts(void* h, void** ex) {
    CDP_CONN(h, ex, nullptr);
    std::stringstream ss(Setting(C, "ParentPorts", "58273"));   // the appliance's offsite port until one is set
    std::string x;
    Block b;
    size_t at = b.count();
    uint32_t n = 0;
    while (std::getline(ss, x, ',')) if (!x.empty()) { b.u16((uint16_t)atoi(x.c_str())); n++; }
    b.setCount(at, n);
    return b.finish();
}

CDP_API void SetParentTCPConnectionPorts(void* h, const uint16_t* port, uint32_t portCount, void** ex) {
    CDP_CONN(h, ex, );
    std::string s;
    for (uint32_t i = 0; port && i < portCount; ++i) s += (i ? "," : "") + std::to_string(port[i]);
    SetSetting(C, ex, "ParentPorts", s);
}

// The stand-in runs no background jobs: every job is idle with an empty queue.
CDP_API uint8_t* GetApplianceStatus_(void* h, void** ex) {
    CDP_CONN(h, ex, nullptr);
    Block b;
    for (int i = 0; i < 3; ++i) b.u16(0).u32(0).str("").u16(0).u64(0);
    b.u32(0);
    return b.finish();
}

CDP_API void CheckApplianceIsPritaVio_(void** ex) {}

CDP_API uint8_t* GetEncryptionKey(void* h, uint8_t type, void** ex) {
    CDP_CONN(h, ex, nullptr);
    std::vector<uint8_t> k = Unhex(Setting(C, "EncryptionKey." + std::to_string(type)));
    Block b;
    return b.bytes(k.data(), k.size()).finish();
}

// action: 0 store the given key, 1 generate and store one, 2 remove the key (CryptoAction)
CDP_API void SetEncryptionKey(void* h, uint8_t type, uint8_t action, const uint8_t* key, int32_t keyLength, void** ex) {
    CDP_CONN(h, ex, );
    std::string k = "EncryptionKey." + std::to_string(type);
    if (action == 2) { Q(C, ex, "delete from appliance_setting where key = $1", {k}); return; }
    if (action == 1) { SetSetting(C, ex, k, Hex(Random(32))); return; }
    if (action != 0 || !key || keyLength <= 0) { SetEx(ex, ERR_EXC_ARGUMENT, "No encryption key given."); return; }
    SetSetting(C, ex, k, Hex(std::vector<uint8_t>(key, key + keyLength)));
}

CDP_API uint8_t* GenerateEncryptionKey(void* h, uint8_t type, void** ex) {
    CDP_CONN(h, ex, nullptr);
    std::vector<uint8_t> k = Random(32);
    Block b;
    return b.bytes(k.data(), k.size()).finish();
}

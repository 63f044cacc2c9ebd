// Stand-in for the native CDPClientCore.dll: the server registry kept on the client machine,
// discovery, and the connection to the appliance. The appliance is the
// PostgreSQL database named by DRATAVO_DB; it answers only on this machine's loopback address.
#include "cdp.h"
#include <cstdlib>
#include <cstring>
#include <fstream>
#include <sstream>
#include <set>
#include <map>
#include <algorithm>
#include <dirent.h>
#include <dlfcn.h>
#include <arpa/inet.h>

using namespace cdp;

// ---- server registry (client settings) ------------------------------------------------------
// Entries are settings keys "server.<kind>.<lower id>" = id \x1f description \x1f host \x1f port;
// the default id is "server.<kind>.default" (kind R = appliances, B = CDP backup servers).

static Block& Srv(Block& b, const std::string& id, const std::string& desc, const std::string& host, uint16_t port) {
    return b.fstr(id, 96).fstr(desc, 128).fstr(host, 128).u16(port).u8(0);
}

static std::vector<std::string> SrvFields(const std::string& v) {
    std::vector<std::string> f;
    std::stringstream ss(v);
    std::string x;
    while (std::getline(ss, x, '\x1f')) f.push_back(x);
    return f;
}

std::vector<std::string> cdp::DefaultServer() { return SrvFields(LocalGet("server.R." + Lower(LocalGet("server.R.default")))); }

static bool SrvEntry(const std::string& v, Block& b) {
    std::vector<std::string> f = SrvFields(v);
    if (f.size() < 4) return false;
    Srv(b, f[0], f[1], f[2], (uint16_t)atoi(f[3].c_str()));
    return true;
}

static uint8_t* SrvGet(char kind, const char16_t* id) {
    std::string v = LocalGet(std::string("server.") + kind + "." + Lower(U8(id)));
    Block b;
    return !v.empty() && SrvEntry(v, b) ? b.finish() : nullptr;
}

static uint8_t* SrvList(char kind) {
    std::string pre = std::string("server.") + kind + ".";
    Block b;
    size_t at = b.count();
    uint32_t n = 0;
    for (auto& kv : LocalAll())
        if (kv.first.compare(0, pre.size(), pre) == 0 && kv.first != pre + "default" && SrvEntry(kv.second, b)) n++;
    b.setCount(at, n);
    return b.finish();
}

static int32_t SrvRegister(char kind, const char16_t* id, const char16_t* desc, const char16_t* host, uint16_t port) {
    std::string i = Trim(U8(id));
    if (i.empty()) return 0;
    LocalSet(std::string("server.") + kind + "." + Lower(i),
             i + '\x1f' + U8(desc) + '\x1f' + U8(host) + '\x1f' + std::to_string(port));
    return 1;
}

static int32_t SrvUnregister(char kind, const char16_t* id) {
    std::string k = std::string("server.") + kind + ".";
    std::string i = Lower(U8(id));
    if (LocalGet(k + i).empty()) return 0;
    LocalSet(k + i, "");
    if (Lower(LocalGet(k + "default")) == i) LocalSet(k + "default", "");
    return 1;
}

static char* SrvDefault(char kind) {
    std::string d = LocalGet(std::string("server.") + kind + ".default");
    return d.empty() ? nullptr : Sz(d);
}

CDP_API char* GetDefaultCDPServerIdA_() { return SrvDefault('R'); }
CDP_API uint8_t* GetRegisteredCDPServerW_(const char16_t* id) { return SrvGet('R', id); }
CDP_API uint8_t* GetRegisteredCDPServerList_() { return SrvList('R'); }
CDP_API int32_t RegisterCDPServerW_(const char16_t* id, const char16_t* desc, const char16_t* host, uint16_t port) {
    return SrvRegister('R', id, desc, host, port);
}
CDP_API int32_t UnregisterCDPServerW_(const char16_t* id) { return SrvUnregister('R', id); }
CDP_API int32_t SetRegisteredCDPServerAsDefaultW_(const char16_t* id) {
    std::string i = Trim(U8(id)), v = i.empty() ? "" : LocalGet("server.R." + Lower(i));
    if (!i.empty() && v.empty()) return 0;
    LocalSet("server.R.default", v.substr(0, v.find('\x1f')));
    return 1;
}
CDP_API char* GetDefaultCDPBackupServerIdA_() { return SrvDefault('B'); }
CDP_API uint8_t* GetCDPBackupServerW_(const char16_t* id) { return SrvGet('B', id); }
CDP_API uint8_t* GetCDPBackupServerList_() { return SrvList('B'); }
CDP_API int32_t RegisterCDPBackupServerW_(const char16_t* id, const char16_t* desc, const char16_t* host, uint16_t port) {
    return SrvRegister('B', id, desc, host, port);
}
CDP_API int32_t UnregisterCDPBackupServerW_(const char16_t* id) { return SrvUnregister('B', id); }

// ---- the appliance database -----------------------------------------------------------------

// Applies schema*.sql (found next to this library) once per process and database, and the
// appliance's first settings. Returns false with *ex set on failure.
static bool Prepare(PGconn* pg, const std::string& dsn, void** ex) {
    static std::mutex mu;
    static std::set<std::string> done;
    std::lock_guard<std::mutex> g(mu);
    if (done.count(dsn)) return true;
    Dl_info info;
    dladdr((void*)&Prepare, &info);
    std::string dir = info.dli_fname ? info.dli_fname : ".";
    dir = dir.find('/') == std::string::npos ? "." : dir.substr(0, dir.rfind('/'));
    std::vector<std::string> files;
    if (DIR* d = opendir(dir.c_str())) {
        while (dirent* e = readdir(d)) {
            std::string n = e->d_name;
            if (n.compare(0, 6, "schema") == 0 && n.size() > 4 && n.substr(n.size() - 4) == ".sql") files.push_back(n);
        }
        closedir(d);
    }
    std::sort(files.begin(), files.end());
    PQclear(PQexec(pg, "select pg_advisory_lock(727001)"));
    std::string err;
    for (auto& f : files) {
        std::ifstream in(dir + "/" + f);
        std::stringstream ss;
        ss << in.rdbuf();
        PGresult* r = PQexec(pg, ss.str().c_str());
        if (PQresultStatus(r) != PGRES_COMMAND_OK && PQresultStatus(r) != PGRES_TUPLES_OK && err.empty())
            err = f + ": " + PQresultErrorMessage(r);
        PQclear(r);
    }
    const char* pw = getenv("DRATAVO_ADMIN_PASSWORD");
    std::vector<std::pair<std::string, std::string>> defs = {
        {"ApplianceId", Hex(Random(16))}, {"Description", "Dratavo appliance"},
        {"Password", pw && *pw ? pw : "admin"}, {"AllowAutoCreateOwner", "1"}, {"RemoteAccessEnabled", "1"},
        {"RemoteShareEnabled", "1"}};
    for (auto& kv : defs) {
        const char* v[2] = {kv.first.c_str(), kv.second.c_str()};
        PQclear(PQexecParams(pg, "insert into appliance_setting(key, value) values ($1, convert_to($2, 'UTF8')) "
                                 "on conflict (key) do nothing", 2, nullptr, v, nullptr, nullptr, 0));
    }
    PQclear(PQexec(pg, "select pg_advisory_unlock(727001)"));
    if (!err.empty()) { SetEx(ex, ERR_EXC_DATABASE, Trim(err)); return false; }
    done.insert(dsn);
    return true;
}

static PGconn* OpenDb(void** ex) {
    const char* d = getenv("DRATAVO_DB");
    std::string dsn = d && *d ? d : "dbname=dratavo";
    PGconn* pg = PQconnectdb(dsn.c_str());
    if (PQstatus(pg) != CONNECTION_OK) {
        SetEx(ex, ERR_EXC_CONNECTION, "The appliance does not answer. ErrorCode: WSAECONNREFUSED. " +
              Trim(PQerrorMessage(pg)), CLS_CONNECTION);
        PQfinish(pg);
        return nullptr;
    }
    PQsetClientEncoding(pg, "UTF8");
    PQclear(PQexec(pg, "set client_min_messages = warning"));
    if (!Prepare(pg, dsn, ex)) { PQfinish(pg); return nullptr; }
    return pg;
}

static bool IsLoopback(const std::string& host) {
    std::string h = Lower(host);
    if (h == "localhost" || h == "::1" || h == "[::1]") return true;
    in_addr a;
    return inet_pton(AF_INET, h.c_str(), &a) == 1 && (ntohl(a.s_addr) >> 24) == 127;
}

static std::string Get(PGconn* pg, const char* key) {
    const char* v[1] = {key};
    PGresult* r = PQexecParams(pg, "select convert_from(value, 'UTF8') from appliance_setting where key = $1",
                               1, nullptr, v, nullptr, nullptr, 0);
    std::string s = PQresultStatus(r) == PGRES_TUPLES_OK && PQntuples(r) ? PQgetvalue(r, 0, 0) : "";
    PQclear(r);
    return s;
}

// Discovery: the appliance on this machine is the only one that answers.
CDP_API uint8_t* GetCDPServerList_(void** ex) {
    void* e = nullptr;
    PGconn* pg = OpenDb(&e);
    if (!pg) {
        free(e);
        SetEx(ex, ERR_EXC_NETWORK, "No appliance answered the broadcast. ErrorCode: WSAERRORCODE:0.", CLS_CONNECTION);
        return nullptr;
    }
    Block b;
    b.u32(1);
    Srv(b, Get(pg, "ApplianceId"), Get(pg, "Description"), "127.0.0.1", 0);
    PQfinish(pg);
    return b.finish();
}

// ---- connection -----------------------------------------------------------------------------

CDP_API void* GetCDPConnectionW_(const char16_t* ip, uint16_t port, const char16_t* userName,
                                 const char16_t* password, const char16_t* id, void** ex) {
    std::string host = Trim(U8(ip)), user = Trim(U8(userName));
    if (host.empty()) {
        std::vector<std::string> f = DefaultServer();
        host = f.size() >= 4 ? f[2] : "127.0.0.1";
        if (port == 0 && f.size() >= 4) port = (uint16_t)atoi(f[3].c_str());
    }
    if (!IsLoopback(host)) {
        SetEx(ex, ERR_EXC_CONNECTION, "Cannot reach " + host + ":" + std::to_string(port) +
              ". ErrorCode: WSAEHOSTUNREACH.", CLS_CONNECTION);
        return nullptr;
    }
    PGconn* pg = OpenDb(ex);
    if (!pg) return nullptr;
    Conn* c = new Conn();
    c->pg = pg;
    c->magic = 0xC0DEC0DE;
    c->host = host;
    c->port = port;
    c->user = user;
    c->id = Setting(c, "ApplianceId");
    c->description = Setting(c, "Description");
    c->localOwner = ClientName();
    bool ok = true;
    if (!user.empty()) {
        if (Lower(user) != "admin" || U8(password) != Setting(c, "Password")) {
            SetEx(ex, ERR_AUTHENTICATIONFAILED, "Authentication failed for user " + user + ". ErrorCode: WSAAUTHENTICATION.");
            ok = false;
        }
        c->isAdmin = true;
    }
    c->localOwnerId = OwnerId(c, ex, c->localOwner);
    if (!c->localOwnerId && ok && !*ex) {
        if (Setting(c, "AllowAutoCreateOwner", "0") != "1") {
            SetEx(ex, ERR_OWNERNOTFOUND, "Client " + c->localOwner + " is not known to the appliance.");
            ok = false;
        } else {
            Res r = Q(c, ex, "insert into owner(name, description) values ($1, $1) on conflict do nothing returning ownerId", {c->localOwner});
            ok = (bool)r;
            if (ok) c->localOwnerId = r.rows() ? r.i64(0, 0) : OwnerId(c, ex, c->localOwner);   // or made at once by another
        }
    }
    if (*ex) ok = false;
    if (!ok) {
        PQfinish(pg);
        c->magic = 0;
        delete c;
        return nullptr;
    }
    c->ownerId = c->localOwnerId;
    c->ownerName = c->localOwner;
    return c;
}

CDP_API int32_t GetCDPConnectionState(void* h) {
    Conn* c = (Conn*)h;
    if (!c || c->magic != 0xC0DEC0DE) return STATE_CLOSED;
    if (c->state == STATE_OPEN && PQstatus(c->pg) != CONNECTION_OK) c->state = STATE_BROKEN;
    return c->state;
}

CDP_API void CloseCDPConnection(void* h) {
    Conn* c = (Conn*)h;
    if (!c || c->magic != 0xC0DEC0DE) return;
    {
        std::lock_guard<std::recursive_mutex> g(c->mu);
        c->magic = 0;
        PQfinish(c->pg);
        c->pg = nullptr;
    }
    delete c;
}

CDP_API uint8_t* GetServerConnectionData_(void* h, void** ex) {
    CDP_CONN(h, ex, nullptr);
    Block b;
    return Srv(b, C->id, Setting(C, "Description", C->description), C->host, C->port).finish();
}

CDP_API uint64_t GetServerVersion_(void* h, void** ex) {
    CDP_CONN(h, ex, 0);
    return 0x0002000200000000ULL;
}

CDP_API int32_t ImpersonateClientW_(void* h, const char16_t* clientName, void** ex) {
    CDP_CONN(h, ex, 0);
    std::string name = Trim(U8(clientName));
    if (name.empty() || Lower(name) == Lower(C->localOwner)) {   // back to the connection's own identity
        C->localOwnerId = OwnerId(C, ex, C->localOwner);
        C->ownerId = C->localOwnerId;
        C->ownerName = C->localOwner;
        return *ex ? 0 : 1;
    }
    Res r = Q(C, ex, "select ownerId, name from owner where lower(name) = lower($1)", {name});
    if (!r) return 0;
    // a client that is gone (dratavo switches back to the client it had, which DeleteClient may have
    // deleted since): back to the connection's own identity
    if (!r.rows()) return ImpersonateClientW_(h, nullptr, ex);
    C->ownerId = r.i64(0, 0);
    C->ownerName = r.s(0, 1);
    return 1;
}

CDP_API char* GetClientName_(void* h, void** ex) {
    CDP_CONN(h, ex, nullptr);
    return Sz(C->ownerName);
}

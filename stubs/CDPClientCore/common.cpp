// Stand-in for the native CDPClientCore.dll: the common helpers declared in cdp.h (blocks,
// readers, strings, the exception block, connection checks, queries, paths, the data folder).
#include "cdp.h"
#include <cstdlib>
#include <cstring>
#include <ctime>
#include <chrono>
#include <fstream>
#include <sstream>
#include <map>
#include <sys/stat.h>
#include <sys/file.h>
#include <fcntl.h>
#include <unistd.h>
#include <sys/random.h>

namespace cdp {

const char* const CLS_ERROR = "std::logic_error.dratavo_error";
const char* const CLS_CONNECTION = "std::logic_error.dratavo_error.io_error.network_error.connection_error";
static const int64_t EPOCH_1601_MS = 11644473600000LL;

// ---- strings --------------------------------------------------------------------------------
std::string U8(const char16_t* s) {
    std::string o;
    if (!s) return o;
    for (; *s; ++s) {
        uint32_t c = *s;
        if (c >= 0xD800 && c < 0xDC00 && s[1] >= 0xDC00 && s[1] < 0xE000) {
            c = 0x10000 + ((c - 0xD800) << 10) + (s[1] - 0xDC00); ++s;
        }
        if (c < 0x80) o += (char)c;
        else if (c < 0x800) { o += (char)(0xC0 | c >> 6); o += (char)(0x80 | (c & 0x3F)); }
        else if (c < 0x10000) { o += (char)(0xE0 | c >> 12); o += (char)(0x80 | (c >> 6 & 0x3F)); o += (char)(0x80 | (c & 0x3F)); }
        else { o += (char)(0xF0 | c >> 18); o += (char)(0x80 | (c >> 12 & 0x3F)); o += (char)(0x80 | (c >> 6 & 0x3F)); o += (char)(0x80 | (c & 0x3F)); }
    }
    return o;
}

std::u16string U16(const std::string& s) {
    std::u16string o;
    for (size_t i = 0; i < s.size();) {
        uint32_t c = (uint8_t)s[i];
        int k = c < 0x80 ? 0 : c < 0xE0 ? 1 : c < 0xF0 ? 2 : 3;
        c = k == 0 ? c : k == 1 ? (c & 0x1F) : k == 2 ? (c & 0x0F) : (c & 0x07);
        for (int j = 1; j <= k && i + j < s.size(); ++j) c = (c << 6) | ((uint8_t)s[i + j] & 0x3F);
        i += k + 1;
        if (c >= 0x10000) { c -= 0x10000; o += (char16_t)(0xD800 + (c >> 10)); o += (char16_t)(0xDC00 + (c & 0x3FF)); }
        else o += (char16_t)c;
    }
    return o;
}

void PutU16(char16_t* dst, const std::string& s, size_t maxChars) {
    if (!dst || maxChars == 0) return;
    std::u16string w = U16(s);
    size_t n = w.size() < maxChars - 1 ? w.size() : maxChars - 1;
    memcpy(dst, w.data(), n * sizeof(char16_t));
    dst[n] = 0;
}

char* Sz(const std::string& s) {
    char* p = (char*)malloc(s.size() + 1);
    memcpy(p, s.c_str(), s.size() + 1);
    return p;
}

std::string Trim(const std::string& s) {
    size_t a = s.find_first_not_of(" \t\r\n"), b = s.find_last_not_of(" \t\r\n");
    return a == std::string::npos ? "" : s.substr(a, b - a + 1);
}

std::string Lower(const std::string& s) {
    std::string o = s;
    for (char& ch : o) if (ch >= 'A' && ch <= 'Z') ch += 32;
    return o;
}

std::vector<uint8_t> Random(size_t n) {
    std::vector<uint8_t> r(n);
    if (getrandom(r.data(), n, 0) != (ssize_t)n) for (auto& x : r) x = (uint8_t)rand();
    return r;
}

std::string Hex(const std::vector<uint8_t>& v) {
    static const char* h = "0123456789abcdef";
    std::string s;
    for (uint8_t x : v) { s += h[x >> 4]; s += h[x & 15]; }
    return s;
}

// ---- time -----------------------------------------------------------------------------------
int64_t NowUnixMs() {
    return std::chrono::duration_cast<std::chrono::milliseconds>(
        std::chrono::system_clock::now().time_since_epoch()).count();
}
uint64_t UnixMsTo1601(int64_t unixMs) { return (uint64_t)(unixMs + EPOCH_1601_MS); }
int64_t Ms1601ToUnix(uint64_t ms1601) { return (int64_t)ms1601 - EPOCH_1601_MS; }

// ---- blocks ---------------------------------------------------------------------------------
Block& Block::u8(uint8_t v) { b.push_back(v); return *this; }
Block& Block::u16(uint16_t v) { return raw(&v, 2); }
Block& Block::u32(uint32_t v) { return raw(&v, 4); }
Block& Block::u64(uint64_t v) { return raw(&v, 8); }
Block& Block::raw(const void* p, size_t n) {
    const uint8_t* q = (const uint8_t*)p;
    b.insert(b.end(), q, q + n);
    return *this;
}
Block& Block::str(const std::string& s) {
    size_t n = s.size() > 65535 ? 65535 : s.size();
    u16((uint16_t)n);
    return raw(s.data(), n);
}
Block& Block::fstr(const std::string& s, size_t n) {
    size_t k = s.size() < n ? s.size() : n;
    raw(s.data(), k);
    b.insert(b.end(), n - k, 0);
    return *this;
}
Block& Block::ts(int64_t unixMs) {
    time_t t = (time_t)(unixMs >= 0 ? unixMs / 1000 : (unixMs - 999) / 1000);
    int ms = (int)(unixMs - (int64_t)t * 1000);
    struct tm g;
    gmtime_r(&t, &g);
    u16((uint16_t)(g.tm_year + 1900)); u8((uint8_t)(g.tm_mon + 1)); u8((uint8_t)g.tm_mday);
    u8((uint8_t)g.tm_hour); u8((uint8_t)g.tm_min); u8((uint8_t)g.tm_sec);
    return u16((uint16_t)ms);
}
Block& Block::bytes(const void* p, size_t n) { i32((int32_t)n); return raw(p, n); }
Block& Block::sub(const Block& inner) { i32((int32_t)inner.b.size()); return raw(inner.b.data(), inner.b.size()); }
void Block::setCount(size_t at, uint32_t n) { memcpy(&b[at], &n, 4); }
uint8_t* Block::finish() const {
    uint32_t total = (uint32_t)(b.size() + 4);
    uint8_t* p = (uint8_t*)malloc(total);
    memcpy(p, &total, 4);
    if (!b.empty()) memcpy(p + 4, b.data(), b.size());
    return p;
}

// ---- reader ---------------------------------------------------------------------------------
bool Reader::need(size_t k) {
    if (!ok || pos + k > n) { ok = false; return false; }
    return true;
}
uint8_t Reader::u8() { if (!need(1)) return 0; return p[pos++]; }
uint16_t Reader::u16() { uint16_t v = 0; if (need(2)) { memcpy(&v, p + pos, 2); pos += 2; } return v; }
uint32_t Reader::u32() { uint32_t v = 0; if (need(4)) { memcpy(&v, p + pos, 4); pos += 4; } return v; }
uint64_t Reader::u64() { uint64_t v = 0; if (need(8)) { memcpy(&v, p + pos, 8); pos += 8; } return v; }
std::string Reader::str() {
    uint16_t k = u16();
    if (!need(k)) return "";
    std::string s((const char*)p + pos, k);
    pos += k;
    return s;
}
std::string Reader::fstr(size_t k) {
    if (!need(k)) return "";
    std::string s((const char*)p + pos, strnlen((const char*)p + pos, k));
    pos += k;
    return s;
}
int64_t Reader::ts() {
    struct tm g = {};
    g.tm_year = u16() - 1900; g.tm_mon = u8() - 1; g.tm_mday = u8();
    g.tm_hour = u8(); g.tm_min = u8(); g.tm_sec = u8();
    int ms = u16();
    return (int64_t)timegm(&g) * 1000 + ms;
}
std::vector<uint8_t> Reader::bytes() {
    int32_t k = i32();
    if (k < 0 || !need((size_t)k)) return {};
    std::vector<uint8_t> v(p + pos, p + pos + k);
    pos += k;
    return v;
}
Reader Reader::sub() {
    int32_t k = i32();
    if (k < 0 || !need((size_t)k)) { Reader r(nullptr, 0); r.ok = false; return r; }
    Reader r(p + pos, (size_t)k);
    pos += k;
    return r;
}

// ---- errors ---------------------------------------------------------------------------------
void SetEx(void** ex, uint32_t code, const std::string& msg, const char* cls, const char* trace) {
    if (!ex) return;
    if (*ex) free(*ex);
    Block b;
    b.str(msg).str(cls ? cls : CLS_ERROR).u32(code).str(trace ? trace : "CDPClientCore");
    *ex = b.finish();
}

// ---- connection -----------------------------------------------------------------------------
Conn* Check(void* h, void** ex) {
    Conn* c = (Conn*)h;
    if (!c || c->magic != 0xC0DEC0DE || !c->pg) {
        SetEx(ex, ERR_INVALIDCONNECTION, "Invalid connection.", CLS_CONNECTION);
        return nullptr;
    }
    return c;
}

// ---- database -------------------------------------------------------------------------------
Param Bin(const void* p, size_t n) {
    Param x(std::string(p ? (const char*)p : "", p ? n : 0));
    x.binary = true;
    return x;
}

int64_t Res::i64(int i, int j) const {
    const char* v = PQgetvalue(r, i, j);
    return v[0] == '-' ? strtoll(v, nullptr, 10) : (int64_t)strtoull(v, nullptr, 10);
}

std::vector<uint8_t> Res::bytes(int i, int j) const {
    size_t n = 0;
    unsigned char* q = PQunescapeBytea((const unsigned char*)PQgetvalue(r, i, j), &n);
    std::vector<uint8_t> v(q, q + n);
    PQfreemem(q);
    return v;
}

Res Q(Conn* C, void** ex, const char* sql, const std::vector<Param>& ps, uint32_t code) {
    std::vector<const char*> vals; std::vector<int> lens, fmts;
    for (const Param& p : ps) {
        vals.push_back(p.isNull ? nullptr : p.v.data());
        lens.push_back((int)p.v.size());
        fmts.push_back(p.binary ? 1 : 0);
    }
    PGresult* r = PQexecParams(C->pg, sql, (int)ps.size(), nullptr, vals.data(), lens.data(), fmts.data(), 0);
    ExecStatusType st = PQresultStatus(r);
    if (st == PGRES_COMMAND_OK || st == PGRES_TUPLES_OK) return Res(r);
    std::string msg = PQresultErrorMessage(r);
    PQclear(r);
    if (PQstatus(C->pg) != CONNECTION_OK) {
        C->state = STATE_BROKEN;
        SetEx(ex, ERR_EXC_CONNECTION, "Connection to the appliance lost. ErrorCode: WSAECONNREFUSED. " + msg, CLS_CONNECTION);
    } else {
        SetEx(ex, code, Trim(msg));
    }
    return Res();
}

Res Q(Conn* C, void** ex, const char* sql, std::initializer_list<Param> ps, uint32_t code) {
    return Q(C, ex, sql, std::vector<Param>(ps), code);
}

Tx::Tx(Conn* c) : C(c) { PQclear(PQexec(C->pg, "BEGIN")); }
bool Tx::commit(void** ex) {
    done = true;
    return (bool)Q(C, ex, "COMMIT");
}
Tx::~Tx() { if (!done) PQclear(PQexec(C->pg, "ROLLBACK")); }

std::string Setting(Conn* C, const std::string& key, const std::string& def) {
    Res r = Q(C, nullptr, "select convert_from(value, 'UTF8') from appliance_setting where key = $1", {key});
    return r && r.rows() ? r.s(0, 0) : def;
}

bool SetSetting(Conn* C, void** ex, const std::string& key, const std::string& value) {
    return (bool)Q(C, ex, "insert into appliance_setting(key, value) values ($1, convert_to($2, 'UTF8')) "
                          "on conflict (key) do update set value = excluded.value", {key, value});
}

int64_t OwnerId(Conn* C, void** ex, const std::string& name) {
    Res r = Q(C, ex, "select ownerId from owner where lower(name) = lower($1)", {name});
    return r && r.rows() ? r.i64(0, 0) : 0;
}

int64_t OwnerPolicyId(Conn* C, void** ex, int64_t ownerId) {
    Res r = Q(C, ex, "select coalesce((select policyId from owner where ownerId = $1), "
                     "(select min(policyId) from policy where isDefault))", {ownerId});
    return r && r.rows() && !r.null(0, 0) ? r.i64(0, 0) : 0;
}

// ---- paths ----------------------------------------------------------------------------------
bool IsSep(char ch) { return ch == '/' || ch == '\\'; }

std::string NormPath(const std::string& p) {
    std::string o;
    for (char ch : p) {
        if (IsSep(ch) && !o.empty() && IsSep(o.back())) continue;
        o += ch;
    }
    if (o.size() > 1 && IsSep(o.back())) o.pop_back();
    return o;
}

std::vector<std::string> SplitPath(const std::string& p) {
    std::vector<std::string> v;
    if (!p.empty() && p[0] == '/') v.push_back("/");
    std::string cur;
    for (char ch : p) {
        if (IsSep(ch)) { if (!cur.empty()) v.push_back(cur); cur.clear(); }
        else cur += ch;
    }
    if (!cur.empty()) v.push_back(cur);
    return v;
}

bool SamePath(const std::string& a, const std::string& b) {
    std::string x = NormPath(a), y = NormPath(b);
    if (x.size() != y.size()) return false;
    for (size_t i = 0; i < x.size(); ++i)
        if (x[i] != y[i] && !(IsSep(x[i]) && IsSep(y[i]))) return false;
    return true;
}

// ---- client machine -------------------------------------------------------------------------
static std::recursive_mutex gLocalMu;

std::string DataDir() {
    const char* d = getenv("DRATAVO_DATA");
    std::string dir = d && *d ? d : std::string(getenv("HOME") ? getenv("HOME") : "/tmp") + "/.dratavo";
    mkdir(dir.c_str(), 0700);
    return dir;
}

std::string ClientName() {
    const char* n = getenv("DRATAVO_CLIENT_NAME");
    if (n && *n) return n;
    char h[256] = {};
    gethostname(h, sizeof h - 1);
    return h[0] ? h : "localhost";
}

// Holds the process lock and an flock on <data>/lock while the local files are used.
// Only the outermost lock of a thread takes the flock (a second one would wait for the first).
static int gLocalDepth = 0;
struct LocalLock {
    std::lock_guard<std::recursive_mutex> g{gLocalMu};
    int fd = -1;
    LocalLock() {
        if (gLocalDepth++ == 0) { fd = open((DataDir() + "/lock").c_str(), O_CREAT | O_RDWR, 0600); if (fd >= 0) flock(fd, LOCK_EX); }
    }
    ~LocalLock() { if (fd >= 0) { flock(fd, LOCK_UN); close(fd); } gLocalDepth--; }
};

static std::string Esc(const std::string& s) {
    std::string o;
    for (char ch : s) { if (ch == '\\') o += "\\\\"; else if (ch == '\n') o += "\\n"; else if (ch == '\t') o += "\\t"; else o += ch; }
    return o;
}
static std::string Unesc(const std::string& s) {
    std::string o;
    for (size_t i = 0; i < s.size(); ++i) {
        if (s[i] == '\\' && i + 1 < s.size()) { ++i; o += s[i] == 'n' ? '\n' : s[i] == 't' ? '\t' : s[i]; }
        else o += s[i];
    }
    return o;
}

static std::map<std::string, std::string> ReadLocal() {
    std::map<std::string, std::string> m;
    std::ifstream f(DataDir() + "/settings");
    std::string line;
    while (std::getline(f, line)) {
        size_t t = line.find('\t');
        if (t != std::string::npos) m[Unesc(line.substr(0, t))] = Unesc(line.substr(t + 1));
    }
    return m;
}

std::string LocalGet(const std::string& key, const std::string& def) {
    LocalLock l;
    auto m = ReadLocal();
    auto it = m.find(key);
    return it == m.end() ? def : it->second;
}

void LocalSet(const std::string& key, const std::string& value) {
    LocalLock l;
    auto m = ReadLocal();
    if (value.empty()) m.erase(key); else m[key] = value;
    std::string tmp = DataDir() + "/settings.tmp";
    {
        std::ofstream f(tmp, std::ios::trunc);
        for (auto& kv : m) f << Esc(kv.first) << '\t' << Esc(kv.second) << '\n';
    }
    rename(tmp.c_str(), (DataDir() + "/settings").c_str());
}

std::vector<std::pair<std::string, std::string>> LocalAll() {
    LocalLock l;
    auto m = ReadLocal();
    return std::vector<std::pair<std::string, std::string>>(m.begin(), m.end());
}

uint64_t BumpRootChangeCount() {
    LocalLock l;
    uint64_t n = strtoull(LocalGet("rootChangeCount", "0").c_str(), nullptr, 10) + 1;
    LocalSet("rootChangeCount", std::to_string(n));
    return n;
}

void AppendLog(const std::string& server, uint8_t objectType, uint8_t op, const std::string& path) {
    LocalLock l;
    uint64_t id = strtoull(LocalGet("log.lastId", "0").c_str(), nullptr, 10) + 1;
    LocalSet("log.lastId", std::to_string(id));
    std::ofstream f(DataDir() + "/agentlog", std::ios::app);
    f << id << '\t' << NowUnixMs() << '\t' << Esc(server) << '\t' << (int)objectType << '\t'
      << (int)op << '\t' << Esc(path) << '\n';
}

void AppendBackupLog(int64_t startUnixMs, int64_t endUnixMs, uint64_t size, uint32_t result,
                     uint8_t mode, const std::string& path) {
    LocalLock l;
    std::ofstream f(DataDir() + "/backuplog", std::ios::app);
    f << startUnixMs << '\t' << endUnixMs << '\t' << size << '\t' << result << '\t' << (int)mode
      << '\t' << Esc(path) << '\n';
}

} // namespace cdp

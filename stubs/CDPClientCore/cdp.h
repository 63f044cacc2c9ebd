// Stand-in for the native CDPClientCore.dll (the client library of the backup appliance) and
// the appliance behind it: common helpers shared by every *.cpp of libCDPClientCore.so.
// Byte layouts: str = u16 length + UTF-8,
// ts = 9 bytes UTC, returned blocks carry a u32 total length that includes itself.
#pragma once
#include <cstdint>
#include <cstddef>
#include <string>
#include <vector>
#include <mutex>
#include <atomic>
#include <initializer_list>
#include <libpq-fe.h>

#define CDP_API extern "C" __attribute__((visibility("default")))

// DratavoErrorCode values (Dratavo.CDPClientCore DratavoErrorCode.cs, implicit numbering)
enum : uint32_t {
    ERR_NOERROR = 0, ERR_UNKNOWN = 1, ERR_EXC_IO = 5, ERR_EXC_NETWORK = 6, ERR_EXC_CONNECTION = 7,
    ERR_EXC_FILENOTFOUND = 11, ERR_EXC_DATABASE = 18, ERR_EXC_RECORDNOTFOUND = 19,
    ERR_EXC_INVALIDOPERATION = 26, ERR_EXC_ARGUMENT = 29, ERR_EXC_AUTHENTICATION = 32,
    ERR_DISKFULL = 40, ERR_OVERQUOTA = 41, ERR_FILEINUSE = 43, ERR_OWNERNOTFOUND = 44,
    ERR_RECORDNOTFOUND = 45, ERR_AUTHENTICATIONFAILED = 46, ERR_CLIENTOUTOFDATE = 48,
    ERR_SERVEROUTOFDATE = 49, ERR_INVALIDCONNECTION = 58, ERR_CALLBACK_RESTOREFILE = 59,
    ERR_CALLBACK_RESTOREFILE_PROGRESS = 60, ERR_CALLBACK_DELETEFILE_PROGRESS = 61,
    ERR_APPLICATION_FUNCTION_NOT_IMPLEMENTED = 62, ERR_FILE_CREATE_FAILED = 70,
    ERR_FILE_DOWNLOAD_CANCELLED = 71, ERR_FOLDER_NOTEMPTY = 79, ERR_FOLDER_NOTEXIST = 80,
    ERR_FILE_NOT_FOUND_IN_CDP = 85, ERR_CDP_NO_CONNECTION = 86, ERR_SQL_CMD_EXECUTE_FAILED = 88,
    ERR_RESTORE_FILE_NOTFOUND = 100, ERR_INVALIDKEY = 135, ERR_FUNCTION_AUTHORIZATION = 136,
    ERR_CALLBACK_RESTORE_BACKUPOBJECT_PROGRESS = 158, ERR_CALLBACK_GETFOLDERPROPERTIES_PROGRESS = 160,
    ERR_FILE_REVISION_EXIST = 161, ERR_CALLBACK_READRECORDSET = 162, ERR_STATUS_BEGIN = 180,
    ERR_STATUS_TERMINATED = 181, ERR_ANONYMOUS_DISALLOWED = 183, ERR_ACCESS_FAILED = 184,
    ERR_CALLBACK_GETFOLDER = 185, ERR_LICENSE_INVALID = 188
};

namespace cdp {

// Exception classes recognised by dratavo (DratavoClientConnection.OnException)
extern const char* const CLS_ERROR;       // std::logic_error.dratavo_error
extern const char* const CLS_CONNECTION;  // ...network_error.connection_error

// ---- strings --------------------------------------------------------------------------------
std::string U8(const char16_t* s);                                  // UTF-16 -> UTF-8, NULL -> ""
std::u16string U16(const std::string& s);                           // UTF-8 -> UTF-16
void PutU16(char16_t* dst, const std::string& s, size_t maxChars);  // NUL-terminated, truncated
char* Sz(const std::string& s);                                     // malloc'd SZ (FreeMemory)
std::string Trim(const std::string& s);
std::string Lower(const std::string& s);
std::vector<uint8_t> Random(size_t n);                             // n random bytes
std::string Hex(const std::vector<uint8_t>& v);                     // lower-case hex digits

// ---- time -----------------------------------------------------------------------------------
int64_t NowUnixMs();
uint64_t UnixMsTo1601(int64_t unixMs);
int64_t Ms1601ToUnix(uint64_t ms1601);

// ---- returned blocks: BLOCK{...} with the u32 total header ----------------------------------
struct Block {
    std::vector<uint8_t> b;
    Block& u8(uint8_t v);
    Block& boolean(bool v) { return u8(v ? 1 : 0); }
    Block& u16(uint16_t v);
    Block& u32(uint32_t v);
    Block& i32(int32_t v) { return u32((uint32_t)v); }
    Block& u64(uint64_t v);
    Block& str(const std::string& s);                 // u16 byte count + UTF-8 (cut at 65535)
    Block& fstr(const std::string& s, size_t n);      // fixed width, zero padded, cut at n bytes
    Block& ts(int64_t unixMs);                        // 9-byte UTC timestamp
    Block& ms1601(uint64_t v) { return u64(v); }
    Block& bytes(const void* p, size_t n);            // i32 n + n bytes
    Block& raw(const void* p, size_t n);
    Block& sub(const Block& inner);                   // i32 n + inner payload
    size_t count() { size_t at = b.size(); u32(0); return at; }   // list count placeholder
    void setCount(size_t at, uint32_t n);
    uint8_t* finish() const;                          // malloc'd, u32 total (incl. itself) + payload
};

// ---- reader for streams sent by managed code (no header) ------------------------------------
struct Reader {
    const uint8_t* p; size_t n; size_t pos = 0; bool ok = true;
    Reader(const void* data, size_t size) : p((const uint8_t*)data), n(data ? size : 0) {}
    bool need(size_t k);
    uint8_t u8();
    bool boolean() { return u8() != 0; }
    uint16_t u16();
    uint32_t u32();
    int32_t i32() { return (int32_t)u32(); }
    uint64_t u64();
    std::string str();
    std::string fstr(size_t k);
    int64_t ts();                                      // -> unix ms (UTC)
    std::vector<uint8_t> bytes();                      // i32 n + n bytes
    Reader sub();                                      // i32 n + n bytes, as a reader
    bool end() const { return pos >= n; }
};

// ---- errors ---------------------------------------------------------------------------------
// Writes a DratavoException: BLOCK{ str Message; str Class; u32 ErrorCode; str FunctionTrace } into *ex.
void SetEx(void** ex, uint32_t code, const std::string& msg, const char* cls = nullptr,
           const char* trace = nullptr);

// ---- connection -----------------------------------------------------------------------------
enum { STATE_OPEN = 1, STATE_EXECUTING = 2, STATE_BROKEN = 3, STATE_CLOSED = 4 };
struct Conn {
    uint32_t magic = 0;
    PGconn* pg = nullptr;
    std::recursive_mutex mu;
    std::atomic<int> state{STATE_OPEN};
    std::string id, description, host;  // the appliance as connected (ServerAddress)
    uint16_t port = 0;
    std::string user;                   // "admin" or "" (agent)
    bool isAdmin = false;
    int64_t localOwnerId = 0;           // the agent machine's owner
    std::string localOwner;
    int64_t ownerId = 0;                // current (impersonated) owner
    std::string ownerName;
};
// Checks the handle; sets ERR_INVALIDCONNECTION on a bad/closed one and returns NULL.
Conn* Check(void* h, void** ex);
// Check + lock for the rest of the function: CDP_CONN(handle, ex, valueOnFailure)
#define CDP_CONN(h, ex, fail) \
    cdp::Conn* C = cdp::Check(h, ex); if (!C) return fail; \
    std::lock_guard<std::recursive_mutex> cdpLock_(C->mu)

// ---- database -------------------------------------------------------------------------------
struct Param {                          // one query parameter; NULL when isNull
    std::string v; bool isNull = false; bool binary = false;
    Param(std::nullptr_t) : isNull(true) {}
    Param(const char* s) : v(s ? s : "") {}
    Param(const std::string& s) : v(s) {}
    Param(int32_t x) : v(std::to_string(x)) {}
    Param(uint32_t x) : v(std::to_string(x)) {}
    Param(int64_t x) : v(std::to_string(x)) {}
    Param(uint64_t x) : v(std::to_string(x)) {}
    Param(long long x) : v(std::to_string(x)) {}
    Param(unsigned long long x) : v(std::to_string(x)) {}
    Param(bool x) : v(x ? "true" : "false") {}
};
Param Bin(const void* p, size_t n);    // bytea parameter (binary)

struct Res {
    PGresult* r = nullptr;
    Res() {}
    explicit Res(PGresult* x) : r(x) {}
    Res(Res&& o) : r(o.r) { o.r = nullptr; }
    Res& operator=(Res&& o) { if (r) PQclear(r); r = o.r; o.r = nullptr; return *this; }
    ~Res() { if (r) PQclear(r); }
    explicit operator bool() const { return r != nullptr; }   // false = failed (*ex set)
    int rows() const { return r ? PQntuples(r) : 0; }
    bool null(int i, int j) const { return PQgetisnull(r, i, j); }
    std::string s(int i, int j) const { return PQgetvalue(r, i, j); }
    int64_t i64(int i, int j) const;
    uint64_t u64(int i, int j) const { return (uint64_t)i64(i, j); }
    bool b(int i, int j) const { return PQgetvalue(r, i, j)[0] == 't'; }
    std::vector<uint8_t> bytes(int i, int j) const;            // bytea column
};
// Runs one statement with parameters ($1..); on failure sets *ex (ERR_EXC_DATABASE, or the
// given code) and returns a false Res. Marks the connection broken if the link is gone.
Res Q(Conn* C, void** ex, const char* sql, std::initializer_list<Param> ps = {},
      uint32_t code = ERR_EXC_DATABASE);
Res Q(Conn* C, void** ex, const char* sql, const std::vector<Param>& ps,
      uint32_t code = ERR_EXC_DATABASE);
// BEGIN / COMMIT / ROLLBACK for multi-statement changes.
struct Tx {
    Conn* C; bool done = false;
    explicit Tx(Conn* c);
    bool commit(void** ex);
    ~Tx();
};

// Appliance settings (table appliance_setting, key -> text value)
std::string Setting(Conn* C, const std::string& key, const std::string& def = "");
bool SetSetting(Conn* C, void** ex, const std::string& key, const std::string& value);
// Owner id by name (case-insensitive), 0 if missing.
int64_t OwnerId(Conn* C, void** ex, const std::string& name);
// The owner's effective policy id (its own, else the default policy's), 0 on error.
int64_t OwnerPolicyId(Conn* C, void** ex, int64_t ownerId);
// Policy roots are materialised into backup_entry (policyId = the policy's id) for every owner of
// the policy by AddPolicyW_ and UpdateClientPolicyW_ (policies.cpp); readers of backup_entry take
// the rows as stored.

// ---- paths ----------------------------------------------------------------------------------
bool IsSep(char ch);                                    // '/' or '\\'
std::string NormPath(const std::string& p);            // collapse repeated separators, drop trailing one
std::vector<std::string> SplitPath(const std::string& p);  // on both separators; a leading '/' gives "/"
bool SamePath(const std::string& a, const std::string& b);  // equal with '/' == '\\'

// ---- client machine (data folder) -----------------------------------------------------------
std::string DataDir();                                  // $DRATAVO_DATA or $HOME/.dratavo (created)
std::string ClientName();                               // $DRATAVO_CLIENT_NAME or the host name
// The default appliance's registry entry (connection.cpp): id, description, host, port; none if unset
std::vector<std::string> DefaultServer();
// key=value settings file <data>/settings (registered servers, overlay, counters)
std::string LocalGet(const std::string& key, const std::string& def = "");
void LocalSet(const std::string& key, const std::string& value);   // empty value removes
std::vector<std::pair<std::string, std::string>> LocalAll();        // every key, sorted
uint64_t BumpRootChangeCount();                         // root-change counter + 1
// Appends one entry to the agent log pool (WriteLogW_ layout): objectType = LogObject
// (1 BackupRoot, 2 Folder, 3 File, ...), op = LogOp (1 Create, 2 Change, 3 Delete, ...).
void AppendLog(const std::string& server, uint8_t objectType, uint8_t op, const std::string& path);
// Appends one upload to the agent's backup log (CDPAgentBackupLog; result = DratavoErrorCode, mode 1 File / 2 FileDelta)
void AppendBackupLog(int64_t startUnixMs, int64_t endUnixMs, uint64_t size, uint32_t result,
                     uint8_t mode, const std::string& path);

} // namespace cdp

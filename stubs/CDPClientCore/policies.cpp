// Stand-in for the native CDPClientCore.dll: clients (owners), their applications, policies and
// disk space on the appliance, kept in the appliance database.
#include "cdp.h"
#include <cstdlib>
#include <map>
#include <sys/statvfs.h>

using namespace cdp;

static bool NeedOwner(Conn* C, void** ex) {
    if (C->ownerId) return true;
    SetEx(ex, ERR_OWNERNOTFOUND, "Client " + C->ownerName + " is not known to the appliance.");
    return false;
}

std::vector<std::string> CommonFolders(const std::string& appId);   // apps.cpp

// Re-creates the policy-based backup entries (policyId > 0) of one owner (0 = every owner) from
// the roots of its effective policy, and for this machine's agent from the policy's common folders
// (their folders on this machine, My Documents with its subfolders); client entries for the same path and pattern win.
static bool Materialise(Conn* C, void** ex, int64_t ownerId) {
    BumpRootChangeCount();
    if (!Q(C, ex, "delete from backup_entry where policyId <> 0 and ($1::bigint = 0 or ownerId = $1)", {ownerId}) ||
        !Q(C, ex, "insert into backup_entry(ownerId, folderPathName, fileNamePattern, dataType, backupType, isExclusion, "
                 "isActive, policyId, application) select o.ownerId, r.folderPathName, r.fileNamePattern, r.dataType, "
                 "r.backupType, r.isExclusion, r.isActive, r.policyId, coalesce(r.application, '') from owner o "
                 "join policy_root r on r.policyId = coalesce(o.policyId, (select min(policyId) from policy where isDefault)) "
                 "where ($1::bigint = 0 or o.ownerId = $1) and not exists (select 1 from backup_entry b where b.ownerId = o.ownerId "
                 "and b.policyId = 0 and b.folderPathName = r.folderPathName and b.fileNamePattern = r.fileNamePattern "
                 "and b.application = coalesce(r.application, '')) order by o.ownerId, r.seq", {ownerId}))
        return false;
    Res a = Q(C, ex, "select o.ownerId, a.policyId, a.appId from owner o join policy_application a on a.policyId = "
                     "coalesce(o.policyId, (select min(policyId) from policy where isDefault)) "
                     "where ($1::bigint = 0 or o.ownerId = $1) and lower(o.name) = lower($2) order by a.seq", {ownerId, C->localOwner});
    for (int i = 0; a && i < a.rows(); ++i)
        for (const std::string& f : CommonFolders(a.s(i, 2)))
            if (!Q(C, ex, "insert into backup_entry(ownerId, folderPathName, fileNamePattern, dataType, backupType, isExclusion, "
                          "isActive, policyId, application) select $1, $2, '', 0, $3, false, true, $4, $5 where not exists "
                          "(select 1 from backup_entry where ownerId = $1 and policyId = 0 and folderPathName = $2 "
                          "and fileNamePattern = '')", {a.i64(i, 0), f, Lower(a.s(i, 2)) == "windowspersonal" ? 1 : 2,
                                                        a.i64(i, 1), a.s(i, 2)}))
                return false;
    return (bool)a;
}

// ---- clients --------------------------------------------------------------------------------

CDP_API uint8_t* GetClients_(void* h, void** ex) {
    CDP_CONN(h, ex, nullptr);
    Res r = Q(C, ex, "select o.name, coalesce(o.description, ''), coalesce(o.email, ''), "
                     "case when p.isDefault then '' else coalesce(p.name, '') end "
                     "from owner o left join policy p on p.policyId = o.policyId order by lower(o.name)");
    if (!r) return nullptr;
    Block b;
    b.u32(r.rows());
    for (int i = 0; i < r.rows(); ++i) b.str(r.s(i, 0)).str(r.s(i, 1)).str(r.s(i, 2)).str(r.s(i, 3));
    return b.finish();
}

CDP_API void UpdateClientInfoW_(void* h, const char16_t* description, const char16_t* emailId, void** ex) {
    CDP_CONN(h, ex, );
    if (NeedOwner(C, ex))
        Q(C, ex, "update owner set description = $2, email = $3 where ownerId = $1", {C->ownerId, U8(description), U8(emailId)});
}

CDP_API void AddClientW_(void* h, const char16_t* clientName, void** ex) {
    CDP_CONN(h, ex, );
    std::string name = Trim(U8(clientName));
    if (name.empty()) { SetEx(ex, ERR_EXC_ARGUMENT, "The client name is empty."); return; }
    if (OwnerId(C, ex, name)) { SetEx(ex, ERR_EXC_INVALIDOPERATION, "Client " + name + " already exists."); return; }
    Tx t(C);
    Res r = Q(C, ex, "insert into owner(name, description) values ($1, $1) returning ownerId", {name});
    if (r && Materialise(C, ex, r.i64(0, 0))) t.commit(ex);
}

// "" deletes every client. Cascades remove what the client owns.
CDP_API void DeleteClientW_(void* h, const char16_t* clientName, void** ex) {
    CDP_CONN(h, ex, );
    std::string name = Trim(U8(clientName));
    Res r = name.empty() ? Q(C, ex, "delete from owner")
                         : Q(C, ex, "delete from owner where lower(name) = lower($1)", {name});
    if (!r) return;
    if (!name.empty() && atoi(PQcmdTuples(r.r)) == 0) return;   // not there: nothing to delete
    BumpRootChangeCount();
    if (C->ownerId && !OwnerId(C, ex, C->ownerName)) C->ownerId = 0;
    if (C->localOwnerId && !OwnerId(C, ex, C->localOwner)) C->localOwnerId = 0;
}

CDP_API void RenameClientW_(void* h, const char16_t* clientName, const char16_t* newClientName, void** ex) {
    CDP_CONN(h, ex, );
    std::string from = Trim(U8(clientName)), to = Trim(U8(newClientName));
    if (to.empty()) { SetEx(ex, ERR_EXC_ARGUMENT, "The new client name is empty."); return; }
    int64_t id = OwnerId(C, ex, from);
    if (*ex) return;
    if (!id) { SetEx(ex, ERR_OWNERNOTFOUND, "Client " + from + " not found."); return; }
    int64_t other = OwnerId(C, ex, to);
    if (other && other != id) { SetEx(ex, ERR_EXC_INVALIDOPERATION, "Client " + to + " already exists."); return; }
    if (!Q(C, ex, "update owner set name = $2 where ownerId = $1", {id, to})) return;
    if (C->ownerId == id) C->ownerName = to;
    if (C->localOwnerId == id) C->localOwner = to;
}

CDP_API void ResetClientCookieW_(void* h, const char16_t* clientName, void** ex) {
    CDP_CONN(h, ex, );
    std::string name = Trim(U8(clientName));
    Res r = Q(C, ex, "update owner set cookie = null where lower(name) = lower($1)", {name});
    if (r && atoi(PQcmdTuples(r.r)) == 0) SetEx(ex, ERR_OWNERNOTFOUND, "Client " + name + " not found.");
}

// ApplicationBackupItem rows from client_application or policy_application (query: appId, version, grp,
// description, isOffsite, data)
static void Apps(Block& b, const Res& r) {
    b.u32(r.rows());
    for (int i = 0; i < r.rows(); ++i) {
        std::vector<uint8_t> d = r.bytes(i, 5);
        b.str(r.s(i, 0)).str(r.s(i, 1)).str(r.s(i, 2)).str(r.s(i, 3)).boolean(r.b(i, 4)).bytes(d.data(), d.size());
    }
}

// Stores ApplicationBackupItem records (i32 n; n x ApplicationBackupItem) into table (client_application / policy_application).
static bool StoreApps(Conn* C, void** ex, const char* sql, int64_t id, const uint8_t* apps, int32_t size) {
    Reader rd(apps, size > 0 ? size : 0);
    int32_t n = size > 0 ? rd.i32() : 0;
    for (int32_t i = 0; i < n && rd.ok; ++i) {
        std::string appId = rd.str(), version = rd.str(), grp = rd.str(), desc = rd.str();
        bool off = rd.boolean();
        std::vector<uint8_t> data = rd.bytes();
        if (!rd.ok) break;
        if (!Q(C, ex, sql, {id, i, appId, version, grp, desc, off, Bin(data.data(), data.size())})) return false;
    }
    if (!rd.ok) { SetEx(ex, ERR_EXC_ARGUMENT, "The application list is malformed."); return false; }
    return true;
}

CDP_API uint8_t* GetClientApplicationBackup_(void* h, void** ex) {
    CDP_CONN(h, ex, nullptr);
    if (!NeedOwner(C, ex)) return nullptr;
    Res r = Q(C, ex, "select appId, version, grp, description, isOffsite, data from client_application "
                     "where ownerId = $1 order by seq", {C->ownerId});
    if (!r) return nullptr;
    Block b;
    Apps(b, r);
    return b.finish();
}

void AddAppBackupEntries(void* h, const uint8_t* apps, int32_t appsSize, void** ex);   // apps.cpp

// Replaces the current client's applications and removes the backup entries named in roots
// (i32 n; n x { str FolderPath; str FileName }).
CDP_API void SetClientApplicationBackup_(void* h, const uint8_t* apps, int32_t appsSize,
                                         const uint8_t* roots, int32_t rootsSize, void** ex) {
    CDP_CONN(h, ex, );
    if (!NeedOwner(C, ex)) return;
    Tx t(C);
    if (!Q(C, ex, "delete from client_application where ownerId = $1", {C->ownerId})) return;
    if (!StoreApps(C, ex, "insert into client_application(ownerId, seq, appId, version, grp, description, isOffsite, data) "
                          "values ($1, $2, $3, $4, $5, $6, $7, $8)", C->ownerId, apps, appsSize)) return;
    Reader rd(roots, rootsSize > 0 ? rootsSize : 0);
    int32_t n = rootsSize > 0 ? rd.i32() : 0;
    if (n > 0) {
        Res e = Q(C, ex, "select ctid::text, folderPathName, fileNamePattern from backup_entry where ownerId = $1", {C->ownerId});
        if (!e) return;
        for (int32_t i = 0; i < n && rd.ok; ++i) {
            std::string path = rd.str(), name = rd.str();
            for (int j = 0; j < e.rows(); ++j)
                if (SamePath(e.s(j, 1), path) && e.s(j, 2) == name &&
                    !Q(C, ex, "delete from backup_entry where ctid = $1::tid", {e.s(j, 0)})) return;
        }
    }
    if (!t.commit(ex)) return;
    BumpRootChangeCount();
    AddAppBackupEntries(h, apps, appsSize, ex);
}

// ---- policies -------------------------------------------------------------------------------

// BLOCK{list<Policy>} of the policies the condition selects ($1 = arg)
static uint8_t* Policies(Conn* C, void** ex, const char* where, Param arg) {
    std::string sql = std::string("select policyId, name, description, remoteAccessEnabled, remoteShareEnabled, "
        "offsiteStorageEnabled, isDefault, localManagementEnabled, localQuota, offsiteQuota, revisionLimit, priority, "
        "backupExclusionFilter from policy where ") + where + " order by lower(name)";
    Res p = Q(C, ex, sql.c_str(), {arg});
    if (!p) return nullptr;
    Block b;
    b.u32(p.rows());
    for (int i = 0; i < p.rows(); ++i) {
        int64_t id = p.i64(i, 0);
        b.u64(id).str(p.s(i, 1)).str(p.s(i, 2));
        for (int j = 3; j <= 7; ++j) b.boolean(p.b(i, j));
        b.u64(p.u64(i, 8)).u64(p.u64(i, 9)).i32((int32_t)p.i64(i, 10)).i32((int32_t)p.i64(i, 11)).str(p.s(i, 12));
        Res r = Q(C, ex, "select coalesce(ownerFlags, ''), folderPathName, fileNamePattern, dataType, backupType, "
                         "isExclusion, isActive, coalesce(application, '') from policy_root where policyId = $1 order by seq", {id});
        if (!r) return nullptr;
        b.u32(r.rows());
        for (int k = 0; k < r.rows(); ++k)
            b.str(r.s(k, 0)).str(r.s(k, 1)).str(r.s(k, 2)).u64(r.u64(k, 3)).u8((uint8_t)r.i64(k, 4))
             .boolean(r.b(k, 5)).boolean(r.b(k, 6)).u64(id).str(r.s(k, 7));
        Res a = Q(C, ex, "select appId, version, grp, description, isOffsite, data from policy_application "
                         "where policyId = $1 order by seq", {id});
        if (!a) return nullptr;
        Apps(b, a);
    }
    return b.finish();
}

CDP_API uint8_t* GetPolicies_(void* h, void** ex) {
    CDP_CONN(h, ex, nullptr);
    return Policies(C, ex, "$1::int is null", nullptr);
}

CDP_API uint8_t* GetPolicyById_(void* h, uint64_t policyId, void** ex) {
    CDP_CONN(h, ex, nullptr);
    return Policies(C, ex, "policyId = $1", policyId);
}

CDP_API uint8_t* GetPolicyByNameW_(void* h, const char16_t* policyName, void** ex) {
    CDP_CONN(h, ex, nullptr);
    return Policies(C, ex, "lower(name) = lower($1)", Trim(U8(policyName)));
}

CDP_API uint8_t* GetDefaultPolicy_(void* h, void** ex) {
    CDP_CONN(h, ex, nullptr);
    return Policies(C, ex, "policyId = (select min(policyId) from policy where isDefault and $1::int is null)", nullptr);
}

CDP_API uint8_t* GetClientPolicy_(void* h, void** ex) {
    CDP_CONN(h, ex, nullptr);
    if (!NeedOwner(C, ex)) return nullptr;
    int64_t id = OwnerPolicyId(C, ex, C->ownerId);
    return *ex ? nullptr : Policies(C, ex, "policyId = $1", id);
}

// Creates the policy (id 0: dratavo adds so), or updates the one id names (dratavo edits the policy it read).
// An add under a name in use is refused and leaves that policy as it is.
CDP_API void AddPolicyW_(void* h, uint64_t id, const char16_t* name, const char16_t* description,
    int32_t remoteAccessEnabled, int32_t remoteShareEnabled, int32_t offsiteStorageEnabled, int32_t isDefault,
    int32_t localManagementEnabled, uint64_t localQuota, uint64_t offsiteQuota, int32_t revisionLimit,
    int32_t priority, const char16_t* backupExclusionFilter, const uint8_t* roots, int32_t rootsSize,
    const uint8_t* apps, int32_t appsSize, void** ex) {
    CDP_CONN(h, ex, );
    std::string n = Trim(U8(name));
    if (n.empty()) { SetEx(ex, ERR_EXC_ARGUMENT, "The policy name is empty."); return; }
    Tx t(C);
    Res f = id ? Q(C, ex, "select policyId from policy where policyId = $1", {id})
               : Q(C, ex, "select policyId from policy where lower(name) = lower($1)", {n});
    if (!f) return;
    if (id && !f.rows()) { SetEx(ex, ERR_RECORDNOTFOUND, "Policy " + std::to_string(id) + " not found."); return; }
    if (!id && f.rows()) { SetEx(ex, ERR_EXC_INVALIDOPERATION, "Policy " + n + " already exists."); return; }
    std::vector<Param> v = {n, U8(description), remoteAccessEnabled != 0, remoteShareEnabled != 0, offsiteStorageEnabled != 0,
        isDefault != 0, localManagementEnabled != 0, localQuota, offsiteQuota, revisionLimit, priority, U8(backupExclusionFilter)};
    Res r;
    if (f.rows()) {
        v.push_back(f.i64(0, 0));
        r = Q(C, ex, "update policy set name = $1, description = $2, remoteAccessEnabled = $3, remoteShareEnabled = $4, "
                     "offsiteStorageEnabled = $5, isDefault = $6, localManagementEnabled = $7, localQuota = $8, offsiteQuota = $9, "
                     "revisionLimit = $10, priority = $11, backupExclusionFilter = $12 where policyId = $13 returning policyId", v);
    } else {
        r = Q(C, ex, "insert into policy(name, description, remoteAccessEnabled, remoteShareEnabled, offsiteStorageEnabled, isDefault, "
                     "localManagementEnabled, localQuota, offsiteQuota, revisionLimit, priority, backupExclusionFilter) "
                     "values ($1, $2, $3, $4, $5, $6, $7, $8, $9, $10, $11, $12) returning policyId", v);
    }
    if (!r) return;
    int64_t pid = r.i64(0, 0);
    if (isDefault && !Q(C, ex, "update policy set isDefault = false where policyId <> $1", {pid})) return;
    if (!Q(C, ex, "delete from policy_root where policyId = $1", {pid}) ||
        !Q(C, ex, "delete from policy_application where policyId = $1", {pid})) return;
    Reader rd(roots, rootsSize > 0 ? rootsSize : 0);
    int32_t cnt = rootsSize > 0 ? rd.i32() : 0;
    for (int32_t i = 0; i < cnt && rd.ok; ++i) {
        std::string flags = rd.str(), path = rd.str(), pattern = rd.str();
        uint64_t dataType = rd.u64();
        uint8_t backupType = rd.u8();
        bool excl = rd.boolean(), active = rd.boolean();
        rd.u64();
        std::string app = rd.str();
        if (rd.ok && !Q(C, ex, "insert into policy_root(policyId, seq, ownerFlags, folderPathName, fileNamePattern, dataType, "
                               "backupType, isExclusion, isActive, application) values ($1, $2, $3, $4, $5, $6, $7, $8, $9, $10)",
                        {pid, i, flags, path, pattern, dataType, (int32_t)backupType, excl, active, app})) return;
    }
    if (!rd.ok) { SetEx(ex, ERR_EXC_ARGUMENT, "The policy root list is malformed."); return; }
    if (!StoreApps(C, ex, "insert into policy_application(policyId, seq, appId, version, grp, description, isOffsite, data) "
                          "values ($1, $2, $3, $4, $5, $6, $7, $8)", pid, apps, appsSize)) return;
    if (Materialise(C, ex, 0)) t.commit(ex);
}

// Deletes the policy; its clients fall back to the default policy. The default can't be deleted.
CDP_API void DeletePolicyW_(void* h, const char16_t* policyName, void** ex) {
    CDP_CONN(h, ex, );
    std::string n = Trim(U8(policyName));
    Res f = Q(C, ex, "select policyId, isDefault from policy where lower(name) = lower($1)", {n});
    if (!f) return;
    if (!f.rows()) return;   // not there: nothing to delete
    if (f.b(0, 1)) { SetEx(ex, ERR_EXC_INVALIDOPERATION, "The default policy can't be deleted."); return; }
    Tx t(C);
    if (Q(C, ex, "delete from policy where policyId = $1", {f.i64(0, 0)}) && Materialise(C, ex, 0)) t.commit(ex);
}

// Assigns the policy to the client; "" or the default policy's name means the default.
CDP_API void UpdateClientPolicyW_(void* h, const char16_t* clientName, const char16_t* policyName, void** ex) {
    CDP_CONN(h, ex, );
    std::string cn = Trim(U8(clientName)), pn = Trim(U8(policyName));
    int64_t oid = OwnerId(C, ex, cn);
    if (*ex) return;
    if (!oid) { SetEx(ex, ERR_OWNERNOTFOUND, "Client " + cn + " not found."); return; }
    Param pid(nullptr);
    if (!pn.empty()) {
        Res f = Q(C, ex, "select policyId, isDefault from policy where lower(name) = lower($1)", {pn});
        if (!f) return;
        if (!f.rows()) { SetEx(ex, ERR_RECORDNOTFOUND, "Policy " + pn + " not found."); return; }
        if (!f.b(0, 1)) pid = Param(f.i64(0, 0));
    }
    Tx t(C);
    if (Q(C, ex, "update owner set policyId = $2 where ownerId = $1", {oid, pid}) && Materialise(C, ex, oid)) t.commit(ex);
}

// ClientBackupPolicy: the current client's effective backup: the policy's exclusion filter and its backup
// entries grouped by origin (policy / client), data type (folder / application) and offsite flag.
// The client's own folders are left out: the client reads them with ReadBackupEntry, and each
// entry here marks the same folder there as not editable (not removable).
static uint8_t* BackupPolicy(Conn* C, void** ex) {
    if (!NeedOwner(C, ex)) return nullptr;
    int64_t pid = OwnerPolicyId(C, ex, C->ownerId);
    Res f = Q(C, ex, "select backupExclusionFilter from policy where policyId = $1", {pid});
    Res e = Q(C, ex, "select b.folderPathName, b.fileNamePattern, b.dataType, b.backupType, b.isExclusion, b.isActive, "
                     "b.policyId, b.application, exists (select 1 from policy_root r where r.policyId = b.policyId "
                     "and r.folderPathName = b.folderPathName and r.fileNamePattern = b.fileNamePattern "
                     "and r.ownerFlags ilike '%IsOffsite%') from backup_entry b where b.ownerId = $1 "
                     "and (b.policyId <> 0 or b.application <> '') "
                     "order by b.policyId = 0, b.application <> '', b.folderPathName, b.fileNamePattern", {C->ownerId});
    if (!f || !e) return nullptr;
    std::map<int, std::vector<int>> groups;   // key: policy? | app? | offsite?
    for (int i = 0; i < e.rows(); ++i)
        groups[(e.i64(i, 6) ? 4 : 0) | (e.s(i, 7).empty() ? 0 : 2) | (e.b(i, 8) ? 1 : 0)].push_back(i);
    Block b;
    b.str(f.rows() ? f.s(0, 0) : "");
    b.u32((uint32_t)groups.size());
    for (auto& g : groups) {
        b.boolean(false).u8(g.first & 4 ? 7 : 1).u8(g.first & 2 ? 2 : 1);
        b.u32((uint32_t)g.second.size());
        for (int i : g.second)
            b.str(C->ownerName).str(e.s(i, 0)).str(e.s(i, 1)).u64(e.u64(i, 2)).u8((uint8_t)e.i64(i, 3))
             .boolean(e.b(i, 4)).boolean(e.b(i, 5)).u64(e.u64(i, 6)).str(e.s(i, 7));
        b.boolean(g.first & 1);
    }
    return b.finish();
}

CDP_API uint8_t* GetClientBackupPolicy_(void* h, void** ex) {
    CDP_CONN(h, ex, nullptr);
    return BackupPolicy(C, ex);
}

CDP_API uint8_t* GetCurrentUserBackupPolicy_(void* h, void** ex) {
    CDP_CONN(h, ex, nullptr);
    return BackupPolicy(C, ex);
}

// ---- disk space (StorageFreeSpace: u64 Capacity; u64 Used; u8 Scope; fstr[127] Name) --------------

CDP_API uint8_t* GetBackupServerDiskspace_(void* h, void** ex) {
    CDP_CONN(h, ex, nullptr);
    Res r = Q(C, ex, "select coalesce(sum(physicalSize), 0)::bigint from revision");
    if (!r) return nullptr;
    uint64_t cap = strtoull(Setting(C, "DiskQuota", "0").c_str(), nullptr, 10);
    struct statvfs s;
    if (!cap && statvfs(DataDir().c_str(), &s) == 0) cap = (uint64_t)s.f_blocks * s.f_frsize;
    Block b;
    return b.u64(cap).u64(r.u64(0, 0)).u8(0).fstr(Setting(C, "Description"), 127).finish();
}

CDP_API uint8_t* GetBackupServerChainDiskspace_(void* h, void** ex) {
    CDP_CONN(h, ex, nullptr);
    Block b;
    if (Setting(C, "OffsiteBackupEnabled", "0") != "1") { b.u32(0); return b.finish(); }
    Res r = Q(C, ex, "select coalesce(sum(fileSize), 0)::bigint from pFile");
    if (!r) return nullptr;
    b.u32(1).u64(strtoull(Setting(C, "OffsiteQuota", "0").c_str(), nullptr, 10)).u64(r.u64(0, 0)).u8(1).fstr("Offsite", 127);
    return b.finish();
}

// Per client: the local quota of its policy and the space its revisions take.
static uint8_t* UserSpace(Conn* C, void** ex, const std::string& name) {
    Res r = Q(C, ex, "select o.name, p.localQuota, (select coalesce(sum(r.physicalSize), 0)::bigint from revision r "
                     "join file f on f.fileId = r.fileId where f.ownerId = o.ownerId) from owner o join policy p on "
                     "p.policyId = coalesce(o.policyId, (select min(policyId) from policy where isDefault)) "
                     "where $1 = '' or lower(o.name) = lower($1) order by lower(o.name)", {name});
    if (!r) return nullptr;
    if (!name.empty() && !r.rows()) { SetEx(ex, ERR_OWNERNOTFOUND, "Client " + name + " not found."); return nullptr; }
    Block b;
    b.u32(r.rows());
    for (int i = 0; i < r.rows(); ++i) b.u64(r.u64(i, 1)).u64(r.u64(i, 2)).u8(0).fstr(r.s(i, 0), 127);
    return b.finish();
}

CDP_API uint8_t* GetLocalUserDiskspace_(void* h, void** ex) {
    CDP_CONN(h, ex, nullptr);
    return UserSpace(C, ex, "");
}

CDP_API uint8_t* GetUserDiskspaceW_(void* h, const char16_t* userName, void** ex) {
    CDP_CONN(h, ex, nullptr);
    std::string n = Trim(U8(userName));
    return UserSpace(C, ex, n.empty() ? C->ownerName : n);
}

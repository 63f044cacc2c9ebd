// Stand-in for the native CDPClientCore.dll, part 2: files, folders, revisions, backup entries
// and offsite marks of the appliance, kept in the appliance database
// (directory, file, revision with its content, backup_entry, offsite_mark). It also plays the
// agent beside the client: adding a folder entry, and listing a backed-up folder, stores the
// local files that are new or changed since their newest stored revision.
// An application agent's archive (uploaded under the application root ":") carries its backup
// attributes (BackupType=…;RelativeTo=…;LLSN=…;RestoreSize=…) as the local file's extended
// attribute user.cdp.attributes; they are stored as the archive's attributes.
#include "cdp.h"
#include <cstring>
#include <cerrno>
#include <map>
#include <optional>
#include <set>
#include <algorithm>
#include <fnmatch.h>
#include <dirent.h>
#include <fcntl.h>
#include <unistd.h>
#include <sys/stat.h>
#include <sys/xattr.h>

using namespace cdp;

namespace {

typedef std::vector<std::string> Comps;
typedef int32_t (*RestoreFileProgressFn)(void*, uint64_t, uint64_t);
typedef int32_t (*DeleteFilesProgressFn)(void*, const char*, uint32_t, uint32_t);
typedef int32_t (*GetFolderCallbackFn)(void*, int32_t, const uint8_t*);
typedef int32_t (*GetFolderPropertiesProgressFn)(void*, uint64_t, uint64_t, uint64_t);
struct CDPTimestamp { uint16_t Year; uint8_t Month, Day, Hour, Minute; uint16_t SecondsAndFractions; };

enum { OBJ_ROOT = 1, OBJ_FOLDER = 2, OBJ_FILE = 3, OBJ_OFFSITE = 8 };
enum { OP_CREATE = 1, OP_CHANGE = 2, OP_DELETE = 3, OP_LOCALDELETE = 4, OP_RENAME = 6 };
const uint32_t BLOCK_SIZE = 8192;

// DratavoConnection.GetPath(path, name), split on either separator; empty = the virtual top.
Comps At(const char16_t* path, const char16_t* name) {
    std::string p = Trim(U8(path));
    return SplitPath(p.empty() ? U8(name) : p + "/" + U8(name));
}

// Full path of the first n components: "/" + ... under the Linux root, "C:/x" otherwise.
std::string Join(const Comps& c, size_t n = (size_t)-1) {
    std::string s;
    for (size_t i = 0; i < c.size() && i < n; ++i) {
        if (i > 0 && s != "/") s += "/";
        s += c[i];
    }
    return s;
}

Comps Plus(Comps c, const std::string& name) { c.push_back(name); return c; }

// The path on this machine ("" for paths of another system, e.g. "C:" or the ':' root).
std::string Local(const Comps& c) { return !c.empty() && c[0] == "/" ? Join(c) : ""; }

bool Under(const Comps& c, const Comps& root) {
    return root.size() <= c.size() && std::equal(root.begin(), root.end(), c.begin());
}

int64_t Ms(const struct timespec& t) { return (int64_t)t.tv_sec * 1000 + t.tv_nsec / 1000000; }

int64_t Unix(const Res& r, int i, int j) { return Ms1601ToUnix(r.u64(i, j)); }

void Log(Conn* C, uint8_t obj, uint8_t op, const std::string& path) { AppendLog(C->host, obj, op, path); }

// ---- directories and files ------------------------------------------------------------------

bool MarkedExactly(Conn* C, void** ex, const Comps& c) {
    Res m = Q(C, ex, "select path from offsite_mark where ownerId = $1", {C->ownerId});
    for (int i = 0; m && i < m.rows(); ++i)
        if (SplitPath(m.s(i, 0)) == c) return true;
    return false;
}

// directoryId of folder c of the current owner: 0 = none, -1 = error (*ex set). Folders are made
// under a lock of the owner's, so that concurrent stores find one folder.
int64_t DirOf(Conn* C, void** ex, const Comps& c, bool create) {
    std::optional<Tx> t;   // a lookup alone takes neither
    if (create) {
        t.emplace(C);
        if (!Q(C, ex, "select pg_advisory_xact_lock(727002, $1)", {C->ownerId})) return -1;
    }
    int64_t id = 0;
    bool offsite = false;
    for (size_t i = 0; i < c.size(); ++i) {
        Param parent = id ? Param(id) : Param(nullptr);
        Res r = Q(C, ex, "select directoryId, offsite from directory where ownerId = $1 and "
                         "parentId is not distinct from $2 and name = $3", {C->ownerId, parent, c[i]});
        if (!r) return -1;
        if (r.rows()) { id = r.i64(0, 0); offsite = r.b(0, 1); continue; }
        if (!create) return 0;
        offsite = offsite || MarkedExactly(C, ex, Comps(c.begin(), c.begin() + i + 1));
        r = Q(C, ex, "insert into directory(parentId, ownerId, name, offsite) values ($1, $2, $3, $4) "
                     "returning directoryId", {parent, C->ownerId, c[i], offsite});
        if (!r) return -1;
        id = r.i64(0, 0);
    }
    return !t || t->commit(ex) ? id : -1;
}

// fileId of the file at full path c (or the given fileId) of the current owner: 0 none, -1 error.
int64_t FileOf(Conn* C, void** ex, const Comps& c, uint64_t fileId) {
    if (fileId) {
        Res r = Q(C, ex, "select fileId from file where fileId = $1 and ownerId = $2", {fileId, C->ownerId});
        return !r ? -1 : r.rows() ? r.i64(0, 0) : 0;
    }
    if (c.size() < 2) return 0;
    int64_t d = DirOf(C, ex, Comps(c.begin(), c.end() - 1), false);
    if (d <= 0) return d;
    Res r = Q(C, ex, "select fileId from file where directoryId = $1 and name = $2", {d, c.back()});
    return !r ? -1 : r.rows() ? r.i64(0, 0) : 0;
}

int64_t NeedFile(Conn* C, void** ex, const Comps& c, uint64_t fileId) {
    int64_t f = FileOf(C, ex, c, fileId);
    if (f == 0) SetEx(ex, ERR_FILE_NOT_FOUND_IN_CDP, "File '" + Join(c) + "' is not on the appliance.");
    return f;
}

int64_t NeedDir(Conn* C, void** ex, const Comps& c) {
    int64_t d = c.empty() ? 0 : DirOf(C, ex, c, false);
    if (d == 0) SetEx(ex, ERR_FOLDER_NOTEXIST, "Folder '" + Join(c) + "' is not on the appliance.");
    return d;
}

// Stores data as the newest revision of the file at c (creating its rows), with the times of
// the local file st; applies the owner's policy (quota, revision limit) and logs the upload.
bool Store(Conn* C, void** ex, const Comps& c, const std::vector<uint8_t>& data, const struct stat& st,
           const std::string& attributes = "") {
    int64_t start = NowUnixMs();
    Res p = Q(C, ex, "select localQuota, revisionLimit, (select coalesce(sum(r.physicalSize), 0) from revision r "
                     "join file f on f.fileId = r.fileId where f.ownerId = $2) from policy where policyId = $1",
              {OwnerPolicyId(C, ex, C->ownerId), C->ownerId});
    if (!p) return false;
    int64_t quota = p.rows() ? p.i64(0, 0) : 0, limit = p.rows() ? p.i64(0, 1) : 0;
    if (quota > 0 && p.i64(0, 2) + (int64_t)data.size() > quota) {
        SetEx(ex, ERR_OVERQUOTA, "The client's quota is used up; '" + Join(c) + "' was not stored.");
        return false;
    }
    int64_t d = DirOf(C, ex, Comps(c.begin(), c.end() - 1), true);
    if (d < 0) return false;
    Res f = Q(C, ex, "select fileId from file where directoryId = $1 and name = $2", {d, c.back()});
    if (!f) return false;
    bool isNew = f.rows() == 0;
    if (isNew) f = Q(C, ex, "insert into file(directoryId, ownerId, name) values ($1, $2, $3) returning fileId",
                     {d, C->ownerId, c.back()});
    if (!f) return false;
    int64_t fid = f.i64(0, 0);
    char attr[32];
    snprintf(attr, sizeof attr, "WinNT:FA=0x%08X", 0x20u | ((st.st_mode & S_IWUSR) ? 0u : 1u) |
             (c.back()[0] == '.' ? 2u : 0u));
    std::string attrs = attributes.empty() ? attr : attributes;
    uint64_t n = data.size(), phys = n;
    // block-level delta: a revision takes up only the blocks that differ from the newest one
    Res prev = isNew ? Res() : Q(C, ex, "select content from revision where fileId = $1 order by revisionId desc limit 1", {fid});
    if (!isNew && !prev) return false;
    if (prev.rows()) {
        std::vector<uint8_t> old = prev.bytes(0, 0);
        phys = 0;
        for (uint64_t o = 0, k; o < n; o += k)
            if (old.size() < o + (k = std::min<uint64_t>(BLOCK_SIZE, n - o)) || memcmp(&data[o], &old[o], k)) phys += k;
    }
    if (!Q(C, ex, "update file set localDeleted = false where fileId = $1", {fid}) ||
        !Q(C, ex, "insert into revision(fileId, fileSize, physicalSize, modified, createdTime, accessedTime, "
                  "attributes, blockSize, blocksCount, content) values ($1, $2, $10, $3, $4, $5, $6, $7, $8, $9)",
           {fid, n, UnixMsTo1601(Ms(st.st_mtim)), UnixMsTo1601(Ms(st.st_ctim)), UnixMsTo1601(Ms(st.st_atim)),
            attrs, BLOCK_SIZE, (n + BLOCK_SIZE - 1) / BLOCK_SIZE, Bin(data.data(), n), phys}))
        return false;
    if (limit > 0 && !Q(C, ex, "delete from revision where fileId = $1 and revisionId not in (select revisionId "
                               "from revision where fileId = $1 order by revisionId desc limit $2)", {fid, limit}))
        return false;
    Log(C, OBJ_FILE, isNew ? OP_CREATE : OP_CHANGE, Join(c));
    AppendBackupLog(start, NowUnixMs(), n, ERR_NOERROR, 1, Join(c));
    return true;
}

bool ReadAll(const std::string& path, std::vector<uint8_t>& out) {
    int fd = open(path.c_str(), O_RDONLY);
    if (fd < 0) return false;
    uint8_t buf[65536];
    ssize_t k;
    while ((k = read(fd, buf, sizeof buf)) > 0) out.insert(out.end(), buf, buf + k);
    close(fd);
    return k == 0;
}

// ---- the owner's whole tree -----------------------------------------------------------------

struct Tree {
    struct D { int64_t parent; std::string name; bool offsite; };
    struct F { int64_t id, dir; std::string name; bool deleted; uint64_t size; bool synched; };
    std::map<int64_t, D> dirs;
    std::vector<F> files;
    bool Load(Conn* C, void** ex, int64_t owner) {
        Res d = Q(C, ex, "select directoryId, coalesce(parentId, 0), name, offsite from directory where ownerId = $1", {owner});
        Res f = Q(C, ex, "select f.fileId, f.directoryId, f.name, f.localDeleted, coalesce(r.fileSize, 0), "
                         "coalesce(f.parentRevision = r.revisionId, false) from file f left join revision r on "
                         "r.revisionId = (select max(revisionId) from revision where fileId = f.fileId) "
                         "where f.ownerId = $1 order by f.name", {owner});
        if (!d || !f) return false;
        for (int i = 0; i < d.rows(); ++i) dirs[d.i64(i, 0)] = D{d.i64(i, 1), d.s(i, 2), d.b(i, 3)};
        for (int i = 0; i < f.rows(); ++i)
            files.push_back(F{f.i64(i, 0), f.i64(i, 1), f.s(i, 2), f.b(i, 3), f.u64(i, 4), f.b(i, 5)});
        return true;
    }
    Comps Path(int64_t id) const {
        Comps c;
        for (auto it = dirs.find(id); it != dirs.end(); it = dirs.find(it->second.parent)) c.push_back(it->second.name);
        std::reverse(c.begin(), c.end());
        return c;
    }
    // folders deepest first (children before their parents)
    std::vector<std::pair<Comps, int64_t>> Folders() const {
        std::vector<std::pair<Comps, int64_t>> v;
        for (auto& d : dirs) v.push_back({Path(d.first), d.first});
        std::stable_sort(v.begin(), v.end(), [](const std::pair<Comps, int64_t>& a, const std::pair<Comps, int64_t>& b) {
            return a.first.size() > b.first.size(); });
        return v;
    }
};

std::vector<Comps> Marks(Conn* C, void** ex, std::vector<std::string>* raw = nullptr) {
    std::vector<Comps> v;
    Res m = Q(C, ex, "select path from offsite_mark where ownerId = $1 order by path", {C->ownerId});
    for (int i = 0; m && i < m.rows(); ++i) {
        v.push_back(SplitPath(m.s(i, 0)));
        if (raw) raw->push_back(m.s(i, 0));
    }
    return v;
}

// directory.offsite = inside a marked tree, for every folder of the current owner
bool Reflag(Conn* C, void** ex) {
    Tree t;
    std::vector<Comps> marks = Marks(C, ex);
    if (*ex || !t.Load(C, ex, C->ownerId)) return false;
    for (auto& d : t.dirs) {
        Comps p = t.Path(d.first);
        bool on = std::any_of(marks.begin(), marks.end(), [&](const Comps& m) { return Under(p, m); });
        if (on != d.second.offsite && !Q(C, ex, "update directory set offsite = $2 where directoryId = $1", {d.first, on}))
            return false;
    }
    return true;
}

// ---- backup entries and the agent -----------------------------------------------------------

struct Entry {
    std::string path, pattern, app; uint64_t dataType; uint8_t type; bool excl, active; uint64_t policyId; Comps c;
    bool Same(const std::string& p, const std::string& pat) const { return SamePath(path, p) && Lower(pattern) == Lower(pat); }
    // reaches files directly in folder dir (Folder: that folder only; None: nothing)
    bool Reaches(const Comps& dir) const { return type != 3 && Under(dir, c) && (dir.size() == c.size() || type != 2); }
    bool Matches(const std::string& name) const { return pattern.empty() || fnmatch(pattern.c_str(), name.c_str(), 0) == 0; }
};

// The current owner's entries (its policy's roots are among them, policyId > 0).
bool Entries(Conn* C, void** ex, std::vector<Entry>& v) {
    Res own = Q(C, ex, "select folderPathName, fileNamePattern, dataType, backupType, isExclusion, isActive, "
                       "policyId, application from backup_entry where ownerId = $1", {C->ownerId});
    for (int i = 0; own && i < own.rows(); ++i)
        v.push_back(Entry{own.s(i, 0), own.s(i, 1), own.s(i, 7), own.u64(i, 2), (uint8_t)own.i64(i, 3), own.b(i, 4),
                          own.b(i, 5), own.u64(i, 6), SplitPath(own.s(i, 0))});
    return (bool)own;
}

bool Included(const std::vector<Entry>& es, const Comps& dir, const std::string& name) {
    bool in = false;
    for (const Entry& e : es) {
        if (!e.active || !e.Reaches(dir) || !e.Matches(name)) continue;
        if (e.excl) return false;
        in = true;
    }
    return in;
}

bool IncludedDir(const std::vector<Entry>& es, const Comps& dir) {
    bool in = false;
    for (const Entry& e : es) {
        if (!e.active || !e.Reaches(dir)) continue;
        if (e.excl && e.pattern.empty()) return false;
        in = in || !e.excl;
    }
    return in;
}

// The agent: stores the files of local folder dir that the entries include and that are new or
// changed since their newest revision, flags stored files that are gone locally; recursive goes
// into subfolders that are or lead to backed-up folders, else only records backed-up subfolders.
bool Sync(Conn* C, void** ex, const std::vector<Entry>& es, const Comps& dir, bool recursive) {
    if (C->ownerId != C->localOwnerId || dir.empty()) return true;
    DIR* dp = opendir(Local(dir).c_str());
    if (!dp) return true;
    std::map<std::string, struct stat> files;
    std::vector<std::string> subs;
    while (dirent* de = readdir(dp)) {
        std::string n = de->d_name;
        struct stat st;
        if (n == "." || n == ".." || lstat(Local(Plus(dir, n)).c_str(), &st) != 0) continue;
        if (S_ISREG(st.st_mode)) files[n] = st;
        else if (S_ISDIR(st.st_mode)) subs.push_back(n);
    }
    closedir(dp);
    int64_t d = DirOf(C, ex, dir, false);
    if (d < 0) return false;
    Res r = Q(C, ex, "select f.fileId, f.name, f.localDeleted, r.fileSize, r.modified from file f join revision r on "
                     "r.revisionId = (select max(revisionId) from revision where fileId = f.fileId) "
                     "where f.directoryId = $1", {d});
    if (!r) return false;
    std::set<std::string> same;
    for (int i = 0; i < r.rows(); ++i) {
        std::string n = r.s(i, 1);
        auto it = files.find(n);
        bool gone = it == files.end(), flagged = r.b(i, 2);
        if (!gone && r.u64(i, 3) == (uint64_t)it->second.st_size && r.u64(i, 4) == UnixMsTo1601(Ms(it->second.st_mtim)))
            same.insert(n);
        if (gone != flagged && (gone || same.count(n))) {
            if (!Q(C, ex, "update file set localDeleted = $2 where fileId = $1", {r.i64(i, 0), gone})) return false;
            if (gone) Log(C, OBJ_FILE, OP_LOCALDELETE, Join(Plus(dir, n)));
        }
    }
    // the policy's file filters: the extensions (as "bak;tmp") whose files are not backed up
    Res p = Q(C, ex, "select ';' || lower(backupExclusionFilter) || ';' from policy where policyId = $1",
              {OwnerPolicyId(C, ex, C->ownerId)});
    if (!p) return false;
    for (auto& f : files) {
        std::vector<uint8_t> data;
        size_t dot = f.first.rfind('.');
        if (same.count(f.first) || !Included(es, dir, f.first) || (dot != std::string::npos && p.rows() &&
                p.s(0, 0).find(";" + Lower(f.first.substr(dot + 1)) + ";") != std::string::npos) ||
            !ReadAll(Local(Plus(dir, f.first)), data)) continue;
        if (!Store(C, ex, Plus(dir, f.first), data, f.second)) return false;
    }
    for (const std::string& s : subs) {
        Comps c = Plus(dir, s);
        bool inside = IncludedDir(es, c);
        if (recursive && (inside || std::any_of(es.begin(), es.end(), [&](const Entry& e) {
                return e.active && !e.excl && e.app.empty() && Under(e.c, c); }))) {
            if (!Sync(C, ex, es, c, true)) return false;
        } else if (!recursive && inside && DirOf(C, ex, c, true) < 0) {
            return false;
        }
    }
    return true;
}

// ---- listings -------------------------------------------------------------------------------

Block FolderRec(int64_t id, bool root, bool stream, const std::string& name) {
    Block b;
    b.u64(id).boolean(root).boolean(stream).u8(0).str(name);
    return b;
}

// The immediate subfolders and files of folder c (c empty = the virtual top: the roots).
bool List(Conn* C, void** ex, const Comps& c, int64_t& id, std::vector<Block>& folders, std::vector<Block>& files) {
    std::vector<Entry> es;
    if (!c.empty() && C->ownerId == C->localOwnerId && (!Entries(C, ex, es) || !Sync(C, ex, es, c, false)))
        return false;
    id = c.empty() ? 0 : DirOf(C, ex, c, false);
    if (id < 0) return false;
    if (id == 0 && !c.empty()) return true;
    Res d = Q(C, ex, "select directoryId, parentId is null, isStream, name from directory where ownerId = $1 and "
                     "parentId is not distinct from $2 order by name", {C->ownerId, id ? Param(id) : Param(nullptr)});
    if (!d) return false;
    for (int i = 0; i < d.rows(); ++i) {
        folders.push_back(FolderRec(d.i64(i, 0), d.b(i, 1), d.b(i, 2), d.s(i, 3)));
        folders.back().u32(0).u32(0);
    }
    Res f = Q(C, ex, "select f.fileId, f.directoryId, f.name, coalesce(r.createdTime, r.modified), "
                     "coalesce(r.accessedTime, r.modified), r.modified, r.attributes, r.fileSize from file f "
                     "join revision r on r.revisionId = (select max(revisionId) from revision where fileId = f.fileId) "
                     "where f.directoryId = $1 order by f.name", {id});
    if (!f) return false;
    for (int i = 0; i < f.rows(); ++i) {
        Block b;
        b.u64(f.u64(i, 0)).u64(f.u64(i, 1)).str(f.s(i, 2)).ts(Unix(f, i, 3)).ts(Unix(f, i, 4)).ts(Unix(f, i, 5))
         .str(f.s(i, 6)).u64(f.u64(i, 7));
        files.push_back(b);
    }
    return true;
}

Block Nested(const Tree& t, int64_t id, const std::map<int64_t, std::vector<int64_t>>& kids) {
    auto d = t.dirs.find(id);
    Block b = id ? FolderRec(id, d->second.parent == 0, false, d->second.name) : FolderRec(0, false, false, "");
    b.u32(0);
    auto k = kids.find(id);
    b.u32(k == kids.end() ? 0 : (uint32_t)k->second.size());
    if (k != kids.end())
        for (int64_t x : k->second) { Block s = Nested(t, x, kids); b.raw(s.b.data(), s.b.size()); }
    return b;
}

// ---- removal --------------------------------------------------------------------------------

// Deletes the files (cb per file: UTF-8 path, done, total; non-zero stops with code stopCode).
bool DeleteFiles(Conn* C, void** ex, const std::vector<std::pair<int64_t, std::string>>& v,
                 DeleteFilesProgressFn cb, void* thisPtr, uint32_t stopCode) {
    for (size_t i = 0; i < v.size(); ++i) {
        if (!Q(C, ex, "delete from file where fileId = $1", {v[i].first})) return false;
        Log(C, OBJ_FILE, OP_DELETE, v[i].second);
        if (cb && cb(thisPtr, v[i].second.c_str(), (uint32_t)(i + 1), (uint32_t)v.size())) {
            SetEx(ex, stopCode, "Stopped by the caller.");
            return false;
        }
    }
    return true;
}

int32_t Purge(Conn* C, void** ex, const Comps& top, bool recursive, DeleteFilesProgressFn cb, void* thisPtr) {
    Tree t;
    if (!t.Load(C, ex, C->ownerId)) return 0;
    std::vector<std::pair<int64_t, std::string>> v;
    for (auto& f : t.files) {
        Comps p = t.Path(f.dir);
        if (recursive ? !Under(p, top) : p != top) continue;
        std::string local = Local(Plus(p, f.name));
        struct stat st;
        if (f.deleted || (C->ownerId == C->localOwnerId && !local.empty() && lstat(local.c_str(), &st) != 0 && errno == ENOENT))
            v.push_back({f.id, Join(Plus(p, f.name))});
    }
    return DeleteFiles(C, ex, v, cb, thisPtr, ERR_CALLBACK_DELETEFILE_PROGRESS) ? 1 : 0;
}

// Moves folder c (with its subtree) to the full path to, rewriting the path-keyed rows.
void Relocate(Conn* C, void** ex, const Comps& c, const Comps& to) {
    int64_t d = NeedDir(C, ex, c);
    if (d <= 0 || to.empty()) { if (d > 0) SetEx(ex, ERR_EXC_ARGUMENT, "No new folder name given."); return; }
    Comps parent(to.begin(), to.end() - 1);
    int64_t p = parent.empty() ? 0 : DirOf(C, ex, parent, true);
    if (p < 0 || !Q(C, ex, "update directory set parentId = $2, name = $3 where directoryId = $1",
                    {d, p ? Param(p) : Param(nullptr), to.back()}))
        return;
    static const char* const sel[] = {"select folderPathName from backup_entry where ownerId = $1",
                                      "select path from offsite_mark where ownerId = $1"};
    static const char* const upd[] = {"update backup_entry set folderPathName = $3 where ownerId = $1 and folderPathName = $2",
                                      "update offsite_mark set path = $3 where ownerId = $1 and path = $2"};
    for (int k = 0; k < 2; ++k) {
        Res r = Q(C, ex, sel[k], {C->ownerId});
        for (int i = 0; r && i < r.rows(); ++i) {
            Comps old = SplitPath(r.s(i, 0));
            if (!Under(old, c)) continue;
            Comps now = to;
            now.insert(now.end(), old.begin() + c.size(), old.end());
            if (!Q(C, ex, upd[k], {C->ownerId, r.s(i, 0), Join(now)})) return;
        }
        if (!r) return;
    }
    if (Reflag(C, ex)) Log(C, OBJ_FOLDER, OP_RENAME, Join(c));
}

// PathNames: files, folders (children first), offsite marks, no shares.
uint8_t* PathNamesBlock(const std::vector<std::string>& files, const std::vector<std::string>& folders,
                        const std::vector<std::string>& marks) {
    Block b;
    for (auto* l : {&files, &folders, &marks}) {
        b.u32((uint32_t)l->size());
        for (auto& s : *l) b.str(s);
    }
    return b.u32(0).u32(0).finish();
}

} // namespace

// ==== files ==================================================================================

CDP_API int32_t ArchiveFileEx2TestW_(void* h, const char16_t* filePath, const char16_t* fileName,
                                     const char16_t* uploadAsPath, const char16_t* uploadAsName, uint64_t reserved,
                                     uint64_t offset, uint64_t size, void** ex) {
    CDP_CONN(h, ex, 0);
    Comps src = At(filePath, fileName), dst = At(uploadAsPath, uploadAsName);
    if (dst.empty()) dst = src;
    std::vector<uint8_t> data;
    struct stat st;
    if (Local(src).empty() || stat(Local(src).c_str(), &st) != 0 || !ReadAll(Local(src), data)) {
        SetEx(ex, ERR_EXC_FILENOTFOUND, "Cannot read local file '" + Join(src) + "'.");
        return 0;
    }
    if (offset != 0 || size < data.size()) {   // a byte range: written over the newest revision
        std::vector<uint8_t> part(data.begin() + std::min<uint64_t>(offset, data.size()),
                                  data.begin() + std::min<uint64_t>(data.size(), offset + std::min<uint64_t>(size, data.size())));
        int64_t f = FileOf(C, ex, dst, 0);
        if (f < 0) return 0;
        Res r = Q(C, ex, "select content from revision where fileId = $1 order by revisionId desc limit 1", {f});
        if (!r) return 0;
        data = r.rows() ? r.bytes(0, 0) : std::vector<uint8_t>();
        if (data.size() < offset + part.size()) data.resize(offset + part.size());
        std::copy(part.begin(), part.end(), data.begin() + offset);
    }
    char xa[1024];
    ssize_t k = dst[0] == ":" ? getxattr(Local(src).c_str(), "user.cdp.attributes", xa, sizeof xa) : -1;
    return Store(C, ex, dst, data, st, k > 0 ? std::string(xa, k) : "") ? 1 : 0;
}

CDP_API int32_t ArchiveFileW_(void* h, const char16_t* filePath, const char16_t* fileName, uint64_t reserved, void** ex) {
    return ArchiveFileEx2TestW_(h, filePath, fileName, nullptr, nullptr, reserved, 0, UINT64_MAX, ex);
}

CDP_API void CDPDeleteFileW_(void* h, const char16_t* filePath, const char16_t* fileName, uint64_t fileId, void** ex) {
    CDP_CONN(h, ex, );
    Comps c = At(filePath, fileName);
    int64_t f = NeedFile(C, ex, c, fileId);
    if (f > 0 && Q(C, ex, "delete from file where fileId = $1", {f})) Log(C, OBJ_FILE, OP_DELETE, Join(c));
}

CDP_API void RenameFileW_(void* h, const char16_t* filePath, const char16_t* fileName, uint64_t fileId,
                          const char16_t* newName, void** ex) {
    CDP_CONN(h, ex, );
    Comps c = At(filePath, fileName);
    int64_t f = NeedFile(C, ex, c, fileId);
    if (f > 0 && Q(C, ex, "update file set name = $2 where fileId = $1", {f, U8(newName)}))
        Log(C, OBJ_FILE, OP_RENAME, Join(c));
}

CDP_API void CDPMoveFileW_(void* h, const char16_t* filePath, const char16_t* fileName, uint64_t fileId,
                           const char16_t* newPath, const char16_t* newName, void** ex) {
    CDP_CONN(h, ex, );
    Comps c = At(filePath, fileName), to = At(newPath, newName);
    int64_t f = NeedFile(C, ex, c, fileId);
    if (f <= 0) return;
    int64_t d = to.size() < 2 ? 0 : DirOf(C, ex, Comps(to.begin(), to.end() - 1), true);
    if (d == 0) SetEx(ex, ERR_EXC_ARGUMENT, "Invalid target path '" + Join(to) + "'.");
    if (d > 0 && Q(C, ex, "update file set directoryId = $2, name = $3 where fileId = $1", {f, d, to.back()}))
        Log(C, OBJ_FILE, OP_RENAME, Join(c));
}

CDP_API void RestoreFileW_(void* h, const char16_t* filePath, const char16_t* fileName, uint64_t fileId,
                           uint64_t revisionId, const char16_t* targetPath, const char16_t* targetName,
                           RestoreFileProgressFn cb, void* thisPtr, void** ex) {
    CDP_CONN(h, ex, );
    Comps src = At(filePath, fileName), dst = At(targetPath, targetName);
    int64_t f = NeedFile(C, ex, src, fileId);
    if (f <= 0) return;
    Res r = revisionId ? Q(C, ex, "select content, modified from revision where fileId = $1 and revisionId = $2", {f, revisionId})
                       : Q(C, ex, "select content, modified from revision where fileId = $1 order by revisionId desc limit 1", {f});
    if (!r) return;
    if (!r.rows()) { SetEx(ex, ERR_RESTORE_FILE_NOTFOUND, "No such revision of '" + Join(src) + "'."); return; }
    std::vector<uint8_t> data = r.bytes(0, 0);
    std::string target = Local(dst), folder = Local(Comps(dst.begin(), dst.end() - (dst.empty() ? 0 : 1)));
    if (dst.size() < 2 || target.empty()) {
        SetEx(ex, 78 /* ERR_FILE_DOWNLOAD_INVALID_PATH */, "Invalid restore path '" + Join(dst) + "'.");
        return;
    }
    // create the target folder and its parents
    for (size_t i = 1; i < folder.size() + 1; ++i) {
        if (i < folder.size() && folder[i] != '/') continue;
        std::string part = folder.substr(0, i);
        struct stat st;
        if (mkdir(part.c_str(), 0755) != 0 && !(errno == EEXIST && stat(part.c_str(), &st) == 0 && S_ISDIR(st.st_mode))) {
            if (errno == EEXIST) errno = ENOTDIR;
            SetEx(ex, ERR_FILE_CREATE_FAILED, "Cannot create folder '" + folder + "': " + strerror(errno));
            return;
        }
    }
    int fd = open(target.c_str(), O_WRONLY | O_CREAT | O_TRUNC, 0644);
    if (fd < 0) {
        uint32_t code = errno == EROFS ? 76 /* ERR_FILE_DOWNLOAD_READONLYMEDIA */ : errno == ETXTBSY || errno == EBUSY
                        ? ERR_FILEINUSE : errno == ENOSPC ? ERR_DISKFULL : ERR_FILE_CREATE_FAILED;
        SetEx(ex, code, "Cannot create file '" + target + "': " + strerror(errno));
        return;
    }
    uint64_t done = 0, n = data.size();
    bool stop = cb && cb(thisPtr, n, 0);
    while (!stop && done < n) {
        ssize_t k = write(fd, data.data() + done, std::min<uint64_t>(n - done, 65536));
        if (k < 0) {
            int e = errno;
            close(fd);
            unlink(target.c_str());
            SetEx(ex, e == ENOSPC || e == EDQUOT ? ERR_DISKFULL : 77 /* ERR_FILE_DOWNLOAD_MEDIAERROR */,
                  "Cannot write file '" + target + "': " + strerror(e));
            return;
        }
        done += k;
        stop = cb && cb(thisPtr, n, done);
    }
    close(fd);
    if (stop && done < n) {
        unlink(target.c_str());
        SetEx(ex, ERR_FILE_DOWNLOAD_CANCELLED, "Restore of '" + Join(src) + "' was cancelled.");
        return;
    }
    int64_t m = Unix(r, 0, 1);
    struct timespec ts[2] = {{0, UTIME_OMIT}, {(time_t)(m / 1000), (long)(m % 1000) * 1000000}};
    utimensat(AT_FDCWD, target.c_str(), ts, 0);
}

CDP_API void TrimFileRevisionsW_(void* h, const char16_t* filePath, const char16_t* fileName, uint64_t fileId, void** ex) {
    CDP_CONN(h, ex, );
    Comps c = At(filePath, fileName);
    int64_t f = NeedFile(C, ex, c, fileId);
    if (f > 0 && Q(C, ex, "delete from revision where fileId = $1 and revisionId <> (select max(revisionId) from "
                          "revision where fileId = $1) and revisionId is distinct from (select parentRevision from "
                          "file where fileId = $1)", {f}))
        Log(C, OBJ_FILE, OP_CHANGE, Join(c));
}

CDP_API uint8_t* GetFileRevisionHistoryW_(void* h, const char16_t* filePath, const char16_t* fileName, uint64_t fileId, void** ex) {
    CDP_CONN(h, ex, nullptr);
    int64_t f = FileOf(C, ex, At(filePath, fileName), fileId);
    if (f < 0) return nullptr;
    Res r = Q(C, ex, "select revisionId, coalesce(createdTime, modified), coalesce(accessedTime, modified), modified, "
                     "attributes, fileSize, backupType, blockSize, flags, childId, blocksCount, physicalSize "
                     "from revision where fileId = $1 order by revisionId", {f});
    if (!r) return nullptr;
    Block b;
    b.u32((uint32_t)r.rows());
    for (int i = 0; i < r.rows(); ++i)
        b.u64(r.u64(i, 0)).ts(Unix(r, i, 1)).ts(Unix(r, i, 2)).ts(Unix(r, i, 3)).str(r.s(i, 4)).u64(r.u64(i, 5))
         .u8((uint8_t)r.i64(i, 6)).u32((uint32_t)r.i64(i, 7)).u16((uint16_t)r.i64(i, 8)).u64(r.u64(i, 9))
         .u32((uint32_t)r.i64(i, 10)).u64(r.u64(i, 11));
    return b.finish();
}

CDP_API int32_t PurgeDeletedFilesW_(void* h, const char16_t* folderPath, const char16_t* folderName, int32_t isRecursive,
                                    DeleteFilesProgressFn cb, void* thisPtr, void** ex) {
    CDP_CONN(h, ex, 0);
    return Purge(C, ex, At(folderPath, folderName), isRecursive != 0, cb, thisPtr);
}

CDP_API int32_t PurgeAllDeletedFiles_(void* h, DeleteFilesProgressFn cb, void* thisPtr, void** ex) {
    CDP_CONN(h, ex, 0);
    return Purge(C, ex, Comps(), true, cb, thisPtr);
}

// ==== folders ================================================================================

CDP_API void UpdateFolderCreationDateTimeW_(void* h, const char16_t* folderPath, const char16_t* folderName,
                                            CDPTimestamp t, void** ex) {
    CDP_CONN(h, ex, );
    Comps c = At(folderPath, folderName);
    int64_t d = NeedDir(C, ex, c);
    char s[48];
    snprintf(s, sizeof s, "%04u-%02u-%02u %02u:%02u:%02u.%03u", t.Year, t.Month, t.Day, t.Hour, t.Minute,
             t.SecondsAndFractions & 0x3F, (t.SecondsAndFractions >> 6) & 0x3FF);
    if (d > 0 && Q(C, ex, "update directory set created = $2::timestamp where directoryId = $1", {d, s}, ERR_EXC_ARGUMENT))
        Log(C, OBJ_FOLDER, OP_CHANGE, Join(c));
}

CDP_API void GetFolderExW_(void* h, const char16_t* folderPath, const char16_t* folderName,
                           GetFolderCallbackFn cb, void* thisPtr, void** ex) {
    CDP_CONN(h, ex, );
    int64_t id;
    std::vector<Block> folders, files;
    if (!List(C, ex, At(folderPath, folderName), id, folders, files) || !cb) return;
    for (int type = 1; type <= 2; ++type)
        for (const Block& b : type == 1 ? folders : files) {
            uint8_t* p = b.finish();
            int32_t stop = cb(thisPtr, type, p);
            free(p);
            if (stop) return;   // the callback keeps its own exception
        }
}

CDP_API uint8_t* GetFolderW_(void* h, const char16_t* folderPath, const char16_t* folderName, void** ex) {
    CDP_CONN(h, ex, nullptr);
    Comps c = At(folderPath, folderName);
    int64_t id;
    std::vector<Block> folders, files;
    if (!List(C, ex, c, id, folders, files)) return nullptr;
    if (id == 0 && !c.empty()) return nullptr;
    Block b = FolderRec(id, c.size() == 1, false, c.empty() ? "" : c.back());
    for (auto* l : {&files, &folders}) {
        b.u32((uint32_t)l->size());
        for (const Block& x : *l) b.raw(x.b.data(), x.b.size());
    }
    return b.finish();
}

CDP_API uint8_t* BrowseFolderHierarchy_(void* h, void** ex) {
    CDP_CONN(h, ex, nullptr);
    Tree t;
    if (!t.Load(C, ex, C->ownerId)) return nullptr;
    std::map<int64_t, std::vector<int64_t>> kids;
    for (auto& d : t.dirs) kids[d.second.parent].push_back(d.first);
    return Nested(t, 0, kids).finish();
}

CDP_API int32_t GetFolderPropertiesW_(void* h, const char16_t* folderPath, const char16_t* folderName,
                                      uint64_t* folderCount, uint64_t* fileCount, uint64_t* size,
                                      GetFolderPropertiesProgressFn cb, void* thisPtr, void** ex) {
    *folderCount = *fileCount = *size = 0;
    CDP_CONN(h, ex, 0);
    Comps c = At(folderPath, folderName);
    Tree t;
    if (!t.Load(C, ex, C->ownerId)) return 0;
    std::map<int64_t, std::pair<uint64_t, uint64_t>> per;
    for (auto& f : t.files) { per[f.dir].first++; per[f.dir].second += f.size; }
    for (auto& d : t.dirs) {
        Comps p = t.Path(d.first);
        if (!Under(p, c)) continue;
        if (p.size() > c.size()) ++*folderCount;
        *fileCount += per[d.first].first;
        *size += per[d.first].second;
        if (cb && cb(thisPtr, *folderCount, *fileCount, *size)) {
            SetEx(ex, ERR_CALLBACK_GETFOLDERPROPERTIES_PROGRESS, "Stopped by the caller.");
            return 0;
        }
    }
    return 1;
}

CDP_API int32_t GetFolderCount(void* h, uint64_t* folderCount, uint64_t* fileCount, void** ex) {
    CDP_CONN(h, ex, 0);
    Res r = Q(C, ex, "select (select count(*) from directory where ownerId = $1), "
                     "(select count(*) from file where ownerId = $1)", {C->ownerId});
    if (!r) return 0;
    *folderCount = r.u64(0, 0);
    *fileCount = r.u64(0, 1);
    return 1;
}

CDP_API uint8_t* GetFolderStatusW_(void* h, const char16_t* folderPath, void** ex) {
    CDP_CONN(h, ex, nullptr);
    Comps c = SplitPath(U8(folderPath));
    Tree t;
    if (!t.Load(C, ex, C->ownerId)) return nullptr;
    // [0..7] folders, [8..15] files, [16..23] sizes; each: device, deleted, synched, pending,
    // then the same four for the offsite copy
    uint64_t v[24] = {};
    std::map<int64_t, bool> pendingDir;
    for (auto& f : t.files) {
        auto d = t.dirs.find(f.dir);
        if (d == t.dirs.end() || !Under(t.Path(f.dir), c)) continue;
        bool off = d->second.offsite;
        uint64_t add[8] = {1, f.deleted, !f.deleted, 0, off, off && f.deleted, off && f.synched, off && !f.synched};
        for (int k = 0; k < 8; ++k) { v[8 + k] += add[k]; v[16 + k] += add[k] * f.size; }
        if (off && !f.synched) pendingDir[f.dir] = true;
    }
    for (auto& d : t.dirs) {
        if (!Under(t.Path(d.first), c)) continue;
        bool off = d.second.offsite, pend = pendingDir.count(d.first) > 0;
        uint64_t add[8] = {1, 0, 1, 0, off, 0, off && !pend, off && pend};
        for (int k = 0; k < 8; ++k) v[k] += add[k];
    }
    Block b;
    for (uint64_t x : v) b.u64(x);
    return b.finish();
}

CDP_API void DeleteFolderW_(void* h, const char16_t* folderPath, const char16_t* folderName, int32_t recursiveDelete,
                            DeleteFilesProgressFn cb, void* thisPtr, void** ex) {
    CDP_CONN(h, ex, );
    Comps c = At(folderPath, folderName);
    int64_t d = DirOf(C, ex, c, false);   // a folder that isn't there is already deleted
    Tree t;
    if (d <= 0 || !t.Load(C, ex, C->ownerId)) return;
    std::vector<std::pair<int64_t, std::string>> files;
    for (auto& f : t.files)
        if (Under(t.Path(f.dir), c)) files.push_back({f.id, Join(Plus(t.Path(f.dir), f.name))});
    bool empty = files.empty() && std::none_of(t.dirs.begin(), t.dirs.end(), [&](const std::pair<const int64_t, Tree::D>& x) {
        return x.second.parent == d; });
    if (!recursiveDelete && !empty) { SetEx(ex, ERR_FOLDER_NOTEMPTY, "Folder '" + Join(c) + "' is not empty."); return; }
    if (!DeleteFiles(C, ex, files, cb, thisPtr, ERR_CALLBACK_DELETEFILE_PROGRESS) ||
        !Q(C, ex, "delete from directory where directoryId = $1", {d}))
        return;
    std::vector<std::string> raw;
    std::vector<Comps> marks = Marks(C, ex, &raw);
    for (size_t i = 0; i < marks.size(); ++i)
        if (Under(marks[i], c) && !Q(C, ex, "delete from offsite_mark where ownerId = $1 and path = $2", {C->ownerId, raw[i]}))
            return;
    Log(C, OBJ_FOLDER, OP_DELETE, Join(c));
}

CDP_API void RenameFolderW_(void* h, const char16_t* folderPath, const char16_t* folderName, const char16_t* newName, void** ex) {
    CDP_CONN(h, ex, );
    Comps c = At(folderPath, folderName), to = c;
    if (!to.empty()) to.back() = U8(newName);
    Relocate(C, ex, c, U8(newName).empty() ? Comps() : to);
}

CDP_API void MoveFolderW_(void* h, const char16_t* folderPath, const char16_t* folderName,
                          const char16_t* newPath, const char16_t* newName, void** ex) {
    CDP_CONN(h, ex, );
    Relocate(C, ex, At(folderPath, folderName), At(newPath, newName));
}

// ==== backup entries =========================================================================

CDP_API uint8_t* ReadBackupEntryW_(void* h, const char16_t* path, const char16_t* fileNamePattern, uint8_t readType, void** ex) {
    CDP_CONN(h, ex, nullptr);
    std::vector<Entry> es;
    if (!Entries(C, ex, es)) return nullptr;
    std::string p = Trim(U8(path)), pat = U8(fileNamePattern);
    Block b;
    size_t at = b.count();
    uint32_t n = 0;
    for (const Entry& e : es) {
        if (!p.empty() && !e.Same(p, pat)) continue;
        b.str(C->ownerName).str(e.path).str(e.pattern).u64(e.dataType).u8(e.type).boolean(e.excl).boolean(e.active)
         .u64(e.policyId).str(e.app);
        ++n;
    }
    b.setCount(at, n);
    return b.finish();
}

CDP_API void UpdateBackupEntryW_(void* h, const char16_t* path, const char16_t* fileNamePattern, uint64_t dataType,
                                 uint8_t backupType, int32_t isExclusion, int32_t isActive, uint64_t policyId,
                                 const char16_t* application, void** ex) {
    CDP_CONN(h, ex, );
    std::string p = Trim(U8(path)), pat = U8(fileNamePattern), app = U8(application);
    if (p.empty()) { SetEx(ex, ERR_EXC_ARGUMENT, "No folder given."); return; }
    Res r = Q(C, ex, "select folderPathName, fileNamePattern from backup_entry where ownerId = $1 and lower(application) = lower($2)",
              {C->ownerId, app});
    if (!r) return;
    int found = -1;
    for (int i = 0; i < r.rows() && found < 0; ++i)
        if (SamePath(r.s(i, 0), p) && Lower(r.s(i, 1)) == Lower(pat)) found = i;
    std::vector<Param> ps = {C->ownerId, found < 0 ? p : r.s(found, 0), found < 0 ? pat : r.s(found, 1), dataType,
                             (int32_t)backupType, isExclusion != 0, isActive != 0, policyId, app};
    if (!Q(C, ex, found < 0 ? "insert into backup_entry(ownerId, folderPathName, fileNamePattern, dataType, backupType, "
                              "isExclusion, isActive, policyId, application) values ($1, $2, $3, $4, $5, $6, $7, $8, $9)"
                            : "update backup_entry set dataType = $4, backupType = $5, isExclusion = $6, isActive = $7, "
                              "policyId = $8 where ownerId = $1 and folderPathName = $2 and fileNamePattern = $3 and "
                              "lower(application) = lower($9)", ps))
        return;
    BumpRootChangeCount();
    Log(C, OBJ_ROOT, found < 0 ? OP_CREATE : OP_CHANGE, p);
    std::vector<Entry> es;
    if (isActive && !isExclusion && Entries(C, ex, es)) Sync(C, ex, es, SplitPath(p), true);
}

namespace {
bool DeleteEntry(Conn* C, void** ex, const std::string& p, const std::string& pat) {
    Res r = Q(C, ex, "select folderPathName, fileNamePattern from backup_entry where ownerId = $1", {C->ownerId});
    for (int i = 0; r && i < r.rows(); ++i)
        if (SamePath(r.s(i, 0), p) && Lower(r.s(i, 1)) == Lower(pat)) {
            if (!Q(C, ex, "delete from backup_entry where ownerId = $1 and folderPathName = $2 and fileNamePattern = $3",
                   {C->ownerId, r.s(i, 0), r.s(i, 1)}))
                return false;
            Log(C, OBJ_ROOT, OP_DELETE, r.s(i, 0));
        }
    return (bool)r;
}

std::vector<std::pair<std::string, std::string>> ReadPathNames(const uint8_t* data, int32_t len) {
    Reader rd(data, len > 0 ? (size_t)len : 0);
    std::vector<std::pair<std::string, std::string>> v;
    for (int32_t n = rd.i32(), i = 0; rd.ok && i < n; ++i) {
        std::string p = rd.str(), f = rd.str();
        if (rd.ok) v.push_back({Trim(p), f});
    }
    return v;
}
} // namespace

CDP_API void DeleteBackupEntryW_(void* h, const char16_t* path, const char16_t* fileNamePattern, void** ex) {
    CDP_CONN(h, ex, );
    if (DeleteEntry(C, ex, Trim(U8(path)), U8(fileNamePattern))) BumpRootChangeCount();
}

CDP_API void DeleteBackupEntriesA_(void* h, const uint8_t* data, int32_t dataLength, void** ex) {
    CDP_CONN(h, ex, );
    for (auto& pn : ReadPathNames(data, dataLength))
        if (!DeleteEntry(C, ex, pn.first, pn.second)) return;
    BumpRootChangeCount();
}

// Entries are removed in one statement each, so no entry is ever left half removed.
CDP_API void DeleteAbortedBackupEntries(void* h, void** ex) {
    CDP_CONN(h, ex, );
}

CDP_API uint8_t* GetDanglingPathsA_(void* h, const uint8_t* data, int32_t dataLength, void** ex) {
    CDP_CONN(h, ex, nullptr);
    std::vector<Entry> es, rest;
    std::vector<std::pair<Comps, std::string>> roots;
    for (auto& pn : ReadPathNames(data, dataLength)) roots.push_back({SplitPath(pn.first), pn.second});
    Tree t;
    std::vector<std::string> raw;
    std::vector<Comps> marks = Marks(C, ex, &raw);
    if (*ex || !Entries(C, ex, es) || !t.Load(C, ex, C->ownerId)) return nullptr;
    for (const Entry& e : es)
        if (!e.excl && std::none_of(roots.begin(), roots.end(), [&](const std::pair<Comps, std::string>& r) {
                return e.c == r.first && Lower(e.pattern) == Lower(r.second); }))
            rest.push_back(e);
    auto covered = [&](const Comps& c, const std::string* name) {
        return std::any_of(rest.begin(), rest.end(), [&](const Entry& e) {
            return Under(c, e.c) && (!name || e.Matches(*name)); });
    };
    // what the removal touches: under the given roots, or (none given) everything outside ':'
    auto touched = [&](const Comps& c, const std::string* name) {
        if (roots.empty()) return c.empty() || c[0] != ":";
        return std::any_of(roots.begin(), roots.end(), [&](const std::pair<Comps, std::string>& r) {
            return Under(c, r.first) && (!name || r.second.empty() || fnmatch(r.second.c_str(), name->c_str(), 0) == 0); });
    };
    std::vector<std::string> files, folders, offs;
    std::set<int64_t> keep;
    for (auto& f : t.files) {
        Comps p = t.Path(f.dir);
        if (touched(p, &f.name) && !covered(p, &f.name)) { files.push_back(Join(Plus(p, f.name))); continue; }
        for (auto it = t.dirs.find(f.dir); it != t.dirs.end(); it = t.dirs.find(it->second.parent)) keep.insert(it->first);
    }
    for (auto& d : t.Folders()) {
        bool leads = std::any_of(rest.begin(), rest.end(), [&](const Entry& e) { return Under(e.c, d.first); });
        bool nearRoot = roots.empty() || std::any_of(roots.begin(), roots.end(), [&](const std::pair<Comps, std::string>& r) {
            return Under(r.first, d.first); });
        if (!keep.count(d.second) && !leads && !covered(d.first, nullptr) && (touched(d.first, nullptr) || nearRoot))
            folders.push_back(Join(d.first));
        else
            keep.insert(t.dirs.at(d.second).parent);   // a folder that stays keeps its parent
    }
    for (size_t i = 0; i < marks.size(); ++i)
        if (touched(marks[i], nullptr) && !covered(marks[i], nullptr)) offs.push_back(raw[i]);
    return PathNamesBlock(files, folders, offs);
}

CDP_API uint8_t* GetAllPathsA_(void* h, void** ex) {
    CDP_CONN(h, ex, nullptr);
    Tree t;
    std::vector<std::string> files, folders, raw;
    Marks(C, ex, &raw);
    if (*ex || !t.Load(C, ex, C->ownerId)) return nullptr;
    for (auto& f : t.files) files.push_back(Join(Plus(t.Path(f.dir), f.name)));
    for (auto& d : t.Folders()) folders.push_back(Join(d.first));
    return PathNamesBlock(files, folders, raw);
}

// ==== offsite ================================================================================

CDP_API uint8_t* GetOffsiteFolders_(void* h, void** ex) {
    CDP_CONN(h, ex, nullptr);
    std::vector<std::string> raw;
    Marks(C, ex, &raw);
    if (*ex) return nullptr;
    Block b;
    b.u32((uint32_t)raw.size());
    for (auto& s : raw) b.str(s);
    return b.finish();
}

CDP_API int32_t IsFolderMarkedForOffsiteW_(void* h, const char16_t* path, void** ex) {
    CDP_CONN(h, ex, 0);
    Comps c = SplitPath(Trim(U8(path)));
    std::vector<Comps> marks = Marks(C, ex);
    return std::any_of(marks.begin(), marks.end(), [&](const Comps& m) { return Under(c, m); }) ? 1 : 0;
}

CDP_API int32_t MarkFolderForOffsiteW_(void* h, const char16_t* path, void** ex) {
    CDP_CONN(h, ex, 0);
    std::string p = Trim(U8(path));
    std::vector<Comps> marks = Marks(C, ex);
    if (*ex) return 0;
    if (std::find(marks.begin(), marks.end(), SplitPath(p)) == marks.end() &&
        !Q(C, ex, "insert into offsite_mark(ownerId, path) values ($1, $2)", {C->ownerId, NormPath(p)}))
        return 0;
    if (!Reflag(C, ex)) return 0;
    Log(C, OBJ_OFFSITE, OP_CREATE, p);
    return 1;
}

CDP_API int32_t UnmarkFolderForOffsiteW_(void* h, const char16_t* path, void** ex) {
    CDP_CONN(h, ex, 0);
    std::string p = Trim(U8(path));
    std::vector<std::string> raw;
    std::vector<Comps> marks = Marks(C, ex, &raw);
    for (size_t i = 0; i < marks.size(); ++i)
        if (marks[i] == SplitPath(p) && !Q(C, ex, "delete from offsite_mark where ownerId = $1 and path = $2", {C->ownerId, raw[i]}))
            return 0;
    if (*ex || !Reflag(C, ex)) return 0;
    Log(C, OBJ_OFFSITE, OP_DELETE, p);
    return 1;
}

CDP_API uint8_t* GetAgentOffsiteUploadCounters_(void* h, void** ex) {
    CDP_CONN(h, ex, nullptr);
    Res o = Q(C, ex, "select ownerId, name from owner order by name");
    if (!o) return nullptr;
    Block b;
    b.u32((uint32_t)o.rows());
    for (int i = 0; i < o.rows(); ++i) {
        Tree t;
        if (!t.Load(C, ex, o.i64(i, 0))) return nullptr;
        uint64_t v[4] = {};   // file count, file size, application backup count, size
        for (auto& f : t.files) {
            auto d = t.dirs.find(f.dir);
            if (d == t.dirs.end() || !d->second.offsite || f.synched) continue;
            Comps p = t.Path(f.dir);
            int k = !p.empty() && p[0] == ":" ? 2 : 0;
            v[k]++;
            v[k + 1] += f.size;
        }
        b.str(o.s(i, 1)).u64(v[0]).u64(v[1]).u64(v[2]).u64(v[3]);
    }
    return b.finish();
}

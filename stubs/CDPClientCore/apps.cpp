// Stand-in for the native CDPClientCore.dll: the local-machine application functions
// (user profiles, server applications and CDP archives). No connection.
//
// User profiles come from this machine's real users: the calling user (home = $HOME) and every
// account in the password database that is root or a login user (uid >= 1000, not nobody) with
// an existing home folder. UserSid is the Unix-user SID form S-1-22-1-<uid>. The Windows folders
// map to their Linux counterparts, given only when the folder exists ("" otherwise, which the
// C# callers skip):
//   Desktop  -> XDG_DESKTOP_DIR of the user's ~/.config/user-dirs.dirs, else ~/Desktop
//   Personal -> XDG_DOCUMENTS_DIR (the "My Documents" folder, backed up with its subfolders),
//               else ~/Documents
//   Favorites-> ~/Favorites: the callers back up one plain folder of link files; Linux has no
//               standard such folder, so the same-named folder in the home is taken.
// Outlook and Outlook Express do not run on Linux; their files are read where Windows keeps them
// under "Local Settings\Application Data", here the user's data folder ($XDG_DATA_HOME for the
// calling user, else ~/.local/share):
//   Outlook          -> one profile "Outlook" whose mail stores are the *.pst files and whose
//                       address books are the *.pab files of <data>/Microsoft/Outlook (no profile
//                       when there are none)
//   Outlook Express  -> one profile per folder <data>/Identities/<id>/Microsoft/Outlook Express
//                       holding *.dbx stores; address book <data>/Microsoft/Address Book/<user>.wab
// As the agent, AddAppBackupEntries turns those files into the application's backup entries.
// SQL Server, Active Directory and Exchange are Windows server programs that are not installed
// here: the stand-in answers "none" (empty lists, 0, NULL); a restore into Active Directory returns
// ERR_BACKUP_APP_NOT_ONLINE (no directory service runs here), one into Exchange
// ERR_RESTORE_EXCHANGE_INSTANCE_NOT_EXIST (no Exchange server to restore to).
// ExtractCDPStreamW_: the native archive format can't be had; each archive is taken as the
// stream of one file and written into the target folder under the archive's own name.
#include "cdp.h"
#include <pwd.h>
#include <unistd.h>
#include <sys/stat.h>
#include <cstdio>
#include <cstdlib>
#include <cerrno>
#include <cstring>
#include <strings.h>
#include <dirent.h>
#include <algorithm>

typedef int32_t (*RestoreBackupObjectProgressFn)(void* thisPtr, const char16_t* archiveName, int32_t archiveIndex,
    int32_t totalArchives, const char16_t* description, uint64_t restored, uint64_t totalSize);

static const uint32_t ERR_BACKUP_APP_NOT_FOUND = 98, ERR_BACKUP_APP_NOT_ONLINE = 99,
    ERR_RESTORE_EXCHANGE_INSTANCE_NOT_EXIST = 153;

CDP_API void UpdateBackupEntryW_(void* h, const char16_t* path, const char16_t* fileNamePattern, uint64_t dataType,
    uint8_t backupType, int32_t isExclusion, int32_t isActive, uint64_t policyId, const char16_t* application, void** ex);

namespace {

struct User { std::string name, sid, home, config, data; };

bool IsDir(const std::string& p)
{
    struct stat st;
    return !p.empty() && stat(p.c_str(), &st) == 0 && S_ISDIR(st.st_mode);
}

User MakeUser(const struct passwd* pw, bool self)
{
    User u;
    u.name = pw->pw_name;
    u.sid = "S-1-22-1-" + std::to_string(pw->pw_uid);
    const char* h = self ? getenv("HOME") : nullptr;
    u.home = (h && *h) ? h : pw->pw_dir;
    const char* c = self ? getenv("XDG_CONFIG_HOME") : nullptr;
    u.config = (c && *c) ? c : u.home + "/.config";
    const char* d = self ? getenv("XDG_DATA_HOME") : nullptr;
    u.data = (d && *d) ? d : u.home + "/.local/share";
    return u;
}

std::vector<User> Users(bool currentOnly)
{
    std::vector<User> list;
    uid_t me = getuid();
    struct passwd* pw = getpwuid(me);
    if (pw) list.push_back(MakeUser(pw, true));
    if (currentOnly) return list;
    setpwent();
    while ((pw = getpwent()) != nullptr) {
        if (pw->pw_uid == me || !(pw->pw_uid == 0 || (pw->pw_uid >= 1000 && pw->pw_uid != 65534)))
            continue;
        User u = MakeUser(pw, false);
        if (IsDir(u.home)) list.push_back(u);
    }
    endpwent();
    return list;
}

// The user's XDG folder (key such as "XDG_DESKTOP_DIR"), else home/fallback; "" if not there.
std::string UserDir(const User& u, const char* key, const char* fallback)
{
    std::string dir = fallback ? u.home + "/" + fallback : "";
    if (key) {
        FILE* f = fopen((u.config + "/user-dirs.dirs").c_str(), "r");
        char line[1024];
        size_t k = strlen(key);
        while (f && fgets(line, sizeof line, f)) {
            std::string s = cdp::Trim(line);
            if (s.compare(0, k, key) != 0 || s.size() < k + 3 || s[k] != '=') continue;
            std::string v = s.substr(k + 1);
            if (v.size() >= 2 && v.front() == '"' && v.back() == '"') v = v.substr(1, v.size() - 2);
            if (v.compare(0, 5, "$HOME") == 0) v = u.home + v.substr(5);
            if (!v.empty() && v[0] == '/') dir = v;
        }
        if (f) fclose(f);
    }
    return IsDir(dir) ? dir : "";
}

// UserProfle list (Desktop, Favorites, Personal): str UserName; str UserSid; str Path
uint8_t* FolderProfiles(bool currentOnly, const char* key, const char* fallback)
{
    std::vector<User> users = Users(currentOnly);
    cdp::Block b;
    b.u32((uint32_t)users.size());
    for (const User& u : users)
        b.str(u.name).str(u.sid).str(UserDir(u, key, fallback));
    return b.finish();
}

// The files of folder dir whose names end with ext (sorted full paths)
std::vector<std::string> Files(const std::string& dir, const char* ext)
{
    std::vector<std::string> v;
    DIR* dp = opendir(dir.c_str());
    size_t k = strlen(ext);
    while (dp) {
        dirent* de = readdir(dp);
        if (!de) break;
        std::string n = de->d_name, p = dir + "/" + n;
        struct stat st;
        if (n.size() > k && strcasecmp(n.c_str() + n.size() - k, ext) == 0 && stat(p.c_str(), &st) == 0 && S_ISREG(st.st_mode))
            v.push_back(p);
    }
    if (dp) closedir(dp);
    std::sort(v.begin(), v.end());
    return v;
}

std::string OutlookDir(const User& u) { return u.data + "/Microsoft/Outlook"; }

std::string AddressBook(const User& u)
{
    std::string p = u.data + "/Microsoft/Address Book/" + u.name + ".wab";
    struct stat st;
    return stat(p.c_str(), &st) == 0 && S_ISREG(st.st_mode) ? p : "";
}

// Outlook Express identities of u: (id, store folder)
std::vector<std::pair<std::string, std::string>> Identities(const User& u)
{
    std::vector<std::pair<std::string, std::string>> v;
    std::string root = u.data + "/Identities";
    DIR* dp = opendir(root.c_str());
    while (dp) {
        dirent* de = readdir(dp);
        if (!de) break;
        std::string id = de->d_name, dir = root + "/" + id + "/Microsoft/Outlook Express";
        if (id != "." && id != ".." && !Files(dir, ".dbx").empty()) v.push_back({id, dir});
    }
    if (dp) closedir(dp);
    std::sort(v.begin(), v.end());
    return v;
}

// Outlook (outlookExpress false) / OutlookExpress (true) UserProfle lists
uint8_t* MailProfiles(bool currentOnly, bool outlookExpress)
{
    std::vector<User> users = Users(currentOnly);
    cdp::Block b;
    b.u32((uint32_t)users.size());
    for (const User& u : users) {
        if (outlookExpress) {
            std::vector<std::pair<std::string, std::string>> ids = Identities(u);
            b.str(u.name).str(u.sid).str(ids.empty() ? "" : ids[0].first).str(AddressBook(u));
            b.u32((uint32_t)ids.size());
            for (auto& id : ids) {
                std::vector<std::string> stores = Files(id.second, ".dbx");
                b.str(id.first).str(id.first).u32((uint32_t)stores.size());
                for (auto& f : stores) b.str(f);
            }
            continue;
        }
        std::vector<std::string> pst = Files(OutlookDir(u), ".pst"), pab = Files(OutlookDir(u), ".pab");
        bool any = !pst.empty() || !pab.empty();
        b.str(u.name).str(u.sid).str(any ? "Outlook" : "").u32(any ? 1 : 0);
        if (!any) continue;
        b.str("Outlook").str("");
        for (auto* l : {&pst, &pab}) {
            b.u32((uint32_t)l->size());
            for (auto& f : *l) {
                std::vector<std::string> parts = cdp::SplitPath(f);
                b.str(parts.back().substr(0, parts.back().size() - 4)).str(l == &pst ? "MSPST MS" : "MSPST AB").str(f);
            }
        }
    }
    return b.finish();
}

} // namespace

// ---- user profiles ----------------------------------------------------------------------------
CDP_API uint8_t* GetCurrentUserMSOutlookUserProfle_(void** ex) { return MailProfiles(true, false); }
CDP_API uint8_t* GetMSOutlookUserProfles_(void** ex) { return MailProfiles(false, false); }
CDP_API uint8_t* GetCurrentUserMSOutlookExpressUserProfle_(void** ex) { return MailProfiles(true, true); }
CDP_API uint8_t* GetMSOutlookExpressUserProfles_(void** ex) { return MailProfiles(false, true); }
CDP_API uint8_t* GetCurrentUserWindowsDesktopUserProfle_(void** ex) { return FolderProfiles(true, "XDG_DESKTOP_DIR", "Desktop"); }
CDP_API uint8_t* GetWindowsDesktopUserProfles_(void** ex) { return FolderProfiles(false, "XDG_DESKTOP_DIR", "Desktop"); }
CDP_API uint8_t* GetCurrentUserWindowsFavoritesUserProfle_(void** ex) { return FolderProfiles(true, nullptr, "Favorites"); }
CDP_API uint8_t* GetWindowsFavoritesUserProfles_(void** ex) { return FolderProfiles(false, nullptr, "Favorites"); }
CDP_API uint8_t* GetCurrentUserWindowsPersonalUserProfle_(void** ex) { return FolderProfiles(true, "XDG_DOCUMENTS_DIR", "Documents"); }
CDP_API uint8_t* GetWindowsPersonalUserProfles_(void** ex) { return FolderProfiles(false, "XDG_DOCUMENTS_DIR", "Documents"); }

// ---- SQL Server: no instance on this machine --------------------------------------------------
CDP_API int32_t TryDbAuthenticationW_(const char16_t* vendor, const char16_t* instanceId, uint8_t trusted,
    const char16_t* user, const char16_t* password, void** ex)
{
    return 0;
}

CDP_API uint8_t* GetCatalogsW_(const char16_t* vendor, const char16_t* instanceId, uint8_t trusted,
    const char16_t* user, const char16_t* password, void** ex)
{
    cdp::SetEx(ex, ERR_BACKUP_APP_NOT_FOUND, cdp::U8(vendor) + " instance '" + cdp::U8(instanceId) +
        "' is not installed on this machine", cdp::CLS_ERROR, "GetCatalogsW_");
    return nullptr;
}

CDP_API uint8_t* GetMSSQLServers_(void** ex)
{
    cdp::Block b;
    b.u32(0);
    return b.finish();
}

// ---- Active Directory: this machine is no domain controller -----------------------------------
CDP_API int32_t IsNTDSExist(void** ex) { return 0; }
CDP_API int32_t IsNtDSOnlineW_(uint8_t processUser, const char16_t* user, const char16_t* password, void** ex) { return 0; }
CDP_API int32_t TryNTDSAuthenticationW_(uint8_t processUser, const char16_t* user, const char16_t* password, void** ex) { return 0; }
CDP_API int32_t RestoreNtDSW_(uint8_t processUser, const char16_t* user, const char16_t* password,
    const char16_t* archiveFile, const char16_t* backupDataFolder, RestoreBackupObjectProgressFn cb,
    void* thisPtr, void** ex)
{
    return ERR_BACKUP_APP_NOT_ONLINE;
}

// ---- Exchange: not installed ------------------------------------------------------------------
CDP_API int32_t IsMSExchangeExist(void** ex) { return 0; }
CDP_API uint8_t* GetMSExchangeBackupObjects_(void** ex) { return nullptr; }
CDP_API char* GetMSExchangeServerName_(void** ex) { return nullptr; }
CDP_API char* GetMSExchangeDefaultDataPathW_(const char16_t* instanceId, const char16_t* objectId, void** ex) { return nullptr; }
CDP_API int32_t RestoreMSExchangeW_(const char16_t* instanceId, const char16_t* objectId, const uint8_t* archivePaths,
    int32_t archivePathsSize, const char16_t* restoreDataPath, const char16_t* restoreLogPath,
    const char16_t* backupLogPath, RestoreBackupObjectProgressFn cb, void* thisPtr, void** ex)
{
    return ERR_RESTORE_EXCHANGE_INSTANCE_NOT_EXIST;
}
CDP_API int32_t RestoreMSExchangeInstanceW_(const uint8_t* instance, int32_t instanceSize, const char16_t* restoreDataPath,
    const char16_t* restoreLogPath, const char16_t* backupLogPath, RestoreBackupObjectProgressFn cb,
    void* thisPtr, void** ex)
{
    return ERR_RESTORE_EXCHANGE_INSTANCE_NOT_EXIST;
}

// ---- CDP archive: one file per archive --------------------------------------------------------
CDP_API int32_t ExtractCDPStreamW_(const char16_t* archiveFile, const char16_t* extractToFolder,
    RestoreBackupObjectProgressFn cb, void* thisPtr, void** ex)
{
    std::string src = cdp::U8(archiveFile);
    std::vector<std::string> parts = cdp::SplitPath(src);
    std::string name = parts.empty() ? "" : parts.back();
    std::string dst = cdp::NormPath(cdp::U8(extractToFolder)) + "/" + name;
    FILE* in = fopen(src.c_str(), "rb");
    if (!in) {
        cdp::SetEx(ex, ERR_EXC_FILENOTFOUND, "Cannot open archive " + src + ": " + strerror(errno),
            cdp::CLS_ERROR, "ExtractCDPStreamW_");
        return ERR_EXC_FILENOTFOUND;
    }
    FILE* out = fopen(dst.c_str(), "wb");
    if (!out) {
        fclose(in);
        cdp::SetEx(ex, ERR_FILE_CREATE_FAILED, "Cannot create " + dst + ": " + strerror(errno),
            cdp::CLS_ERROR, "ExtractCDPStreamW_");
        return ERR_FILE_CREATE_FAILED;
    }
    struct stat st;
    uint64_t total = fstat(fileno(in), &st) == 0 ? (uint64_t)st.st_size : 0, done = 0;
    std::u16string archive16 = cdp::U16(src), name16 = cdp::U16(name);
    char buf[65536];
    size_t n;
    uint32_t err = ERR_NOERROR;
    std::string msg;
    do {
        n = fread(buf, 1, sizeof buf, in);
        if (n > 0 && fwrite(buf, 1, n, out) != n) {
            err = ERR_EXC_IO;
            msg = "Cannot write " + dst + ": " + strerror(errno);
            break;
        }
        done += n;
        if (cb && cb(thisPtr, archive16.c_str(), 0, 1, name16.c_str(), done, total) != 0) {
            err = ERR_CALLBACK_RESTORE_BACKUPOBJECT_PROGRESS;
            msg = "Extraction of " + src + " stopped by the progress callback";
            break;
        }
    } while (n == sizeof buf);
    if (!err && ferror(in)) {
        err = ERR_EXC_IO;
        msg = "Cannot read " + src;
    }
    fclose(in);
    if (fclose(out) != 0 && !err) {
        err = ERR_EXC_IO;
        msg = "Cannot write " + dst + ": " + strerror(errno);
    }
    if (err) {
        remove(dst.c_str());
        cdp::SetEx(ex, err, msg, cdp::CLS_ERROR, "ExtractCDPStreamW_");
    }
    return (int32_t)err;
}

// ---- the agent: backup entries of the mail applications ---------------------------------------
// For each application of apps (i32 n; n x ApplicationBackupItem) that is Outlook or Outlook Express, adds the
// backup entries of this machine's profiles to the current client, as the agent does when the
// client's applications change: Outlook one entry per file; Outlook Express the address book
// file and each identity's store folder with the pattern *.dbx. Only for the agent's own client.
void AddAppBackupEntries(void* h, const uint8_t* apps, int32_t appsSize, void** ex)
{
    cdp::Conn* C = cdp::Check(h, ex);
    if (!C || C->ownerId != C->localOwnerId) return;
    cdp::Reader rd(apps, appsSize > 0 ? appsSize : 0);
    for (int32_t n = appsSize > 0 ? rd.i32() : 0, i = 0; i < n && rd.ok && !*ex; ++i) {
        std::string id = rd.str();
        rd.str(); rd.str(); rd.str(); rd.boolean(); rd.bytes();
        bool ol = strcasecmp(id.c_str(), "MSOutlook") == 0, oe = strcasecmp(id.c_str(), "MSOutlookExpress") == 0;
        std::vector<std::pair<std::string, uint64_t>> items;   // path (folder/pattern), data type
        for (const User& u : Users(false)) {
            if (ol)
                for (const char* ext : {".pst", ".pab"})
                    for (auto& f : Files(OutlookDir(u), ext)) items.push_back({f, 0});
            if (!oe) continue;
            std::string book = AddressBook(u);
            if (!book.empty()) items.push_back({book, 0});
            for (auto& d : Identities(u)) items.push_back({d.second + "/*.dbx", 1});
        }
        for (auto& it : items) {
            size_t k = it.first.rfind('/');
            UpdateBackupEntryW_(h, cdp::U16(it.first.substr(0, k)).c_str(), cdp::U16(it.first.substr(k + 1)).c_str(),
                it.second, 2 /* Folder */, 0, 1, 0, cdp::U16(id).c_str(), ex);
        }
    }
}

// The folders on this machine of a policy's common folder appId (WindowsDesktop, WindowsFavorites,
// WindowsPersonal: those of the user profiles above, one per user who has it); none for any other.
std::vector<std::string> CommonFolders(const std::string& appId)
{
    static const char* const dirs[][3] = {{"WindowsDesktop", "XDG_DESKTOP_DIR", "Desktop"},
        {"WindowsFavorites", nullptr, "Favorites"}, {"WindowsPersonal", "XDG_DOCUMENTS_DIR", "Documents"}};
    std::vector<std::string> v;
    for (auto& d : dirs) {
        if (strcasecmp(appId.c_str(), d[0]) != 0) continue;
        for (const User& u : Users(false)) {
            std::string p = UserDir(u, d[1], d[2]);
            if (!p.empty()) v.push_back(p);
        }
    }
    return v;
}

// Stand-in for the native CDPClientCore.dll: the local-machine application functions
// (native-api.md 4.11 user profiles, 4.12 server applications and CDP archives). No connection.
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
// Outlook and Outlook Express do not exist on Linux: every user is listed with no mail profiles.
// SQL Server, Active Directory and Exchange are Windows server programs that are not installed
// here: the stand-in answers "none" (empty lists, 0, NULL), and restores into them return
// ERR_BACKUP_APP_NOT_FOUND.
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

typedef int32_t (*RestoreBackupObjectProgressFn)(void* thisPtr, const char16_t* archiveName, int32_t archiveIndex,
    int32_t totalArchives, const char16_t* description, uint64_t restored, uint64_t totalSize);

static const uint32_t ERR_BACKUP_APP_NOT_FOUND = 98;

namespace {

struct User { std::string name, sid, home, config; };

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

// R-PROF3 list: str UserName; str UserSid; str Path
uint8_t* FolderProfiles(bool currentOnly, const char* key, const char* fallback)
{
    std::vector<User> users = Users(currentOnly);
    cdp::Block b;
    b.u32((uint32_t)users.size());
    for (const User& u : users)
        b.str(u.name).str(u.sid).str(UserDir(u, key, fallback));
    return b.finish();
}

// R-OLPROF (outlookExpress false) / R-OEPROF (true) lists with no mail profiles
uint8_t* MailProfiles(bool currentOnly, bool outlookExpress)
{
    std::vector<User> users = Users(currentOnly);
    cdp::Block b;
    b.u32((uint32_t)users.size());
    for (const User& u : users) {
        b.str(u.name).str(u.sid).str("");
        if (outlookExpress) b.str("");
        b.u32(0);
    }
    return b.finish();
}

} // namespace

// ---- 4.11 user profiles ----------------------------------------------------------------------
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

// ---- 4.12 SQL Server: no instance on this machine ---------------------------------------------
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
    return ERR_BACKUP_APP_NOT_FOUND;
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
    return ERR_BACKUP_APP_NOT_FOUND;
}
CDP_API int32_t RestoreMSExchangeInstanceW_(const uint8_t* instance, int32_t instanceSize, const char16_t* restoreDataPath,
    const char16_t* restoreLogPath, const char16_t* backupLogPath, RestoreBackupObjectProgressFn cb,
    void* thisPtr, void** ex)
{
    return ERR_BACKUP_APP_NOT_FOUND;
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

// Stand-in for the native CDPClientCore.dll: the local agent's state on the client machine:
// event log pool, root-change counter, pending uploads, agent status,
// upload history, shell-overlay settings. Kept in the data folder (DRATAVO_DATA).
#include "cdp.h"
#include <cstdlib>
#include <fstream>

using namespace cdp;

static std::vector<std::string> Fields(const std::string& line) {
    std::vector<std::string> f;
    std::string cur;
    for (size_t i = 0; i < line.size(); ++i) {
        if (line[i] == '\t') { f.push_back(cur); cur.clear(); }
        else if (line[i] == '\\' && i + 1 < line.size()) { ++i; cur += line[i] == 'n' ? '\n' : line[i] == 't' ? '\t' : line[i]; }
        else cur += line[i];
    }
    f.push_back(cur);
    return f;
}

// 0 = no newer entry, 1 = the next entry, -1 = the pool was reset (restart from *lastReadLogId).
// serverIP takes up to 63 characters, path up to 1023 (plus the NUL).
CDP_API int32_t ReadNextLogW_(uint64_t* lastReadLogId, uint64_t* dateTime, char16_t* serverIP,
                              uint8_t* objectType, uint8_t* op, char16_t* path) {
    uint64_t last = strtoull(LocalGet("log.lastId", "0").c_str(), nullptr, 10);
    if (*lastReadLogId > last) { *lastReadLogId = last; return -1; }   // a reader ahead of the pool goes on from its newest entry
    std::ifstream f(DataDir() + "/agentlog");
    std::string line;
    while (std::getline(f, line)) {
        std::vector<std::string> v = Fields(line);
        if (v.size() < 6 || strtoull(v[0].c_str(), nullptr, 10) <= *lastReadLogId) continue;
        *lastReadLogId = strtoull(v[0].c_str(), nullptr, 10);
        *dateTime = (uint64_t)strtoll(v[1].c_str(), nullptr, 10) * 10000 + 621355968000000000ULL;
        PutU16(serverIP, v[2], 64);
        *objectType = (uint8_t)atoi(v[3].c_str());
        *op = (uint8_t)atoi(v[4].c_str());
        PutU16(path, v[5], 1024);
        return 1;
    }
    return 0;
}

CDP_API void WriteLogW_(const char16_t* server, uint8_t objectType, uint8_t op, const char16_t* path, const char16_t* pathName) {
    std::string p = U8(path), n = U8(pathName);
    if (!n.empty()) p = p.empty() ? n : IsSep(p.back()) ? p + n : p + (p.find('\\') != std::string::npos ? "\\" : "/") + n;
    AppendLog(U8(server), objectType, op, p);
}

CDP_API uint64_t GetRootChangeEventCount() {
    return strtoull(LocalGet("rootChangeCount", "0").c_str(), nullptr, 10);
}

// Files are uploaded while they are archived, so the agent keeps no upload queue.
CDP_API uint64_t GetPendingFilesCountW_(const char16_t* serverId) { return 0; }

CDP_API uint8_t* GetCDPAgentStatusA_(void** ex) {
    std::vector<std::string> f = DefaultServer();
    Block b;
    return b.str(f.size() >= 3 ? f[2] : "").ms1601(UnixMsTo1601(NowUnixMs())).u32(0).u8(4).str("").finish();
}

CDP_API uint8_t* GetBackupLogsA_(void** ex) {
    std::ifstream f(DataDir() + "/backuplog");
    std::string line;
    Block b;
    size_t at = b.count();
    uint32_t n = 0;
    while (std::getline(f, line)) {
        std::vector<std::string> v = Fields(line);
        if (v.size() < 6) continue;
        int64_t end = strtoll(v[1].c_str(), nullptr, 10);
        b.ms1601(UnixMsTo1601(strtoll(v[0].c_str(), nullptr, 10))).ms1601(end ? UnixMsTo1601(end) : 0)
         .u64(strtoull(v[2].c_str(), nullptr, 10)).u32((uint32_t)strtoul(v[3].c_str(), nullptr, 10))
         .u8((uint8_t)atoi(v[4].c_str())).str(v[5]);
        n++;
    }
    b.setCount(at, n);
    return b.finish();
}

// ---- shell overlay settings -----------------------------------------------------------------

CDP_API int32_t IsShellIconOverlayDisplayEnabled() { return atoi(LocalGet("overlay.enabled", "1").c_str()); }
CDP_API void EnableShellIconOverlayDisplay(int32_t enable) { LocalSet("overlay.enabled", enable ? "1" : "0"); }
CDP_API uint32_t GetUserShellIconOverlayDisplayMode() { return (uint32_t)strtoul(LocalGet("overlay.userMode", "1").c_str(), nullptr, 10); }
CDP_API uint32_t GetEffectiveUserShellIconOverlayDisplayMode() {
    return IsShellIconOverlayDisplayEnabled() ? GetUserShellIconOverlayDisplayMode() : 0;
}
CDP_API void UpdateUserShellIconOverlayDisplayMode(uint32_t displayMode) { LocalSet("overlay.userMode", std::to_string(displayMode)); }

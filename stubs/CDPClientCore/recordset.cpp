// Stand-in for the native CDPClientCore.dll: GetRecordSetW_. Runs the SQL
// it is given, read-only, on the appliance database and hands the SQLTable header and each
// row to the callback; the managed side frees every block it accepts.
#include "cdp.h"
#include <cstdlib>
#include <cstdio>
#include <ctime>

using namespace cdp;

typedef int32_t (*ReadRecordSetFn)(void* thisPtr, int32_t op, uint8_t* block);

enum { T_BOOL = 1, T_UINT16 = 7, T_UINT32 = 9, T_UINT64 = 11, T_DATETIME = 14, T_STRING = 15, T_BLOB = 17 };

static uint16_t TypeOf(Oid oid) {
    switch (oid) {
    case 16: return T_BOOL;                 // bool
    case 20: case 1700: return T_UINT64;    // int8, numeric (sums)
    case 23: case 26: return T_UINT32;      // int4, oid
    case 21: return T_UINT16;               // int2
    case 17: return T_BLOB;                 // bytea
    case 1114: case 1184: return T_DATETIME;
    default: return T_STRING;
    }
}

CDP_API void GetRecordSetW_(void* h, const char16_t* sql, const char16_t* tableName,
                            ReadRecordSetFn cb, void* thisPtr, void** ex) {
    CDP_CONN(h, ex, );
    PQclear(PQexec(C->pg, "begin transaction read only"));
    PQclear(PQexec(C->pg, "set local time zone 'UTC'"));
    Res r = Q(C, ex, U8(sql).c_str(), std::vector<Param>(), ERR_SQL_CMD_EXECUTE_FAILED);
    PQclear(PQexec(C->pg, "rollback"));
    if (!r || !cb) return;
    int cols = PQnfields(r.r);
    std::vector<uint16_t> types(cols);
    Block hd;
    hd.str(U8(tableName)).u32(cols);
    for (int j = 0; j < cols; ++j) {
        types[j] = TypeOf(PQftype(r.r, j));
        hd.str(PQfname(r.r, j)).u16(types[j]).boolean(true).i32(PQfsize(r.r, j));
    }
    if (cb(thisPtr, 1, hd.finish()) != 0) return;
    for (int i = 0; i < r.rows(); ++i) {
        Block row;
        for (int j = 0; j < cols; ++j) {
            row.boolean(r.null(i, j));
            if (r.null(i, j)) continue;
            switch (types[j]) {
            case T_BOOL: row.boolean(r.b(i, j)); break;
            case T_UINT16: row.u16((uint16_t)r.i64(i, j)); break;
            case T_UINT32: row.u32((uint32_t)r.i64(i, j)); break;
            case T_UINT64: row.u64(r.u64(i, j)); break;
            case T_BLOB: { std::vector<uint8_t> v = r.bytes(i, j); row.bytes(v.data(), v.size()); break; }
            case T_DATETIME: {
                struct tm g = {};
                double sec = 0;
                sscanf(PQgetvalue(r.r, i, j), "%d-%d-%d %d:%d:%lf", &g.tm_year, &g.tm_mon, &g.tm_mday, &g.tm_hour, &g.tm_min, &sec);
                g.tm_year -= 1900; g.tm_mon -= 1; g.tm_sec = (int)sec;
                row.ts((int64_t)timegm(&g) * 1000 + (int64_t)((sec - (int)sec) * 1000 + 0.5));
                break;
            }
            default: row.str(r.s(i, j));
            }
        }
        if (cb(thisPtr, 2, row.finish()) != 0) return;
    }
}

#!/bin/sh
# Prepares PostgreSQL for the CDPClientCore stand-in (the appliance database): starts the
# cluster if it is down, creates the superuser role root and the database named by DRATAVO_DB
# (libpq connection string, default "dbname=dratavo") or by the first argument. Idempotent.
set -e
DB=$(printf '%s' "${1:-${DRATAVO_DB:-dbname=dratavo}}" | sed -n 's/.*dbname=\([^ ]*\).*/\1/p')
[ -n "$DB" ] || DB=dratavo
CL=$(pg_lsclusters -h | head -n 1)
set -- $CL
if [ "$4" != "online" ]; then pg_ctlcluster "$1" "$2" start; fi
as_pg() { su postgres -c "$1"; }
[ "$(as_pg "psql -tAc \"select 1 from pg_roles where rolname='root'\"")" = 1 ] || as_pg "createuser -s root"
[ "$(as_pg "psql -tAc \"select 1 from pg_database where datname='$DB'\"")" = 1 ] || as_pg "createdb -O root '$DB'"

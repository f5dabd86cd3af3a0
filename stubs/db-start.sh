#!/bin/bash
# Starts the stand-in for Microsoft SQL Server for the Multimarker plug-in: a PostgreSQL
# cluster (which does the real work) and stubs/SqlServerStandIn (which speaks TDS to SqlClient
# as SQL Server instance localhost\MULTIMARKER2010 and hands every statement to PostgreSQL).
# Idempotent: starts only what is not running. Installs nothing.
#   stubs/db-start.sh           start (creating the cluster/database if missing)
#   stubs/db-start.sh --fresh   stop both and start from scratch with an empty Multimarker database
# Settings: MM_PGDATA (default /tmp/mm60-pgdata), MM_PGPORT (55432), MM_TDS_PORT (14330).
set -euo pipefail

HERE="$(cd "$(dirname "${BASH_SOURCE[0]}")" && pwd)"
PGDATA_DIR="${MM_PGDATA:-/tmp/mm60-pgdata}"
PGPORT="${MM_PGPORT:-55432}"
TDSPORT="${MM_TDS_PORT:-14330}"
PARENT="$(dirname "$PGDATA_DIR")"
LOG="$PARENT/mm60-standin.log"
PGLOG="$PARENT/mm60-postgres.log"
PIDFILE="$PARENT/mm60-standin.pid"
SCHEMA_SQL="$HERE/multimarker.sql"
PROJ="$HERE/SqlServerStandIn/SqlServerStandIn.csproj"
DB=multimarker

PGBIN=/usr/lib/postgresql/15/bin
[ -x "$PGBIN/pg_ctl" ] || PGBIN="$(dirname "$(command -v pg_ctl)")"

FRESH=0
for a in "$@"; do
  case "$a" in
    --fresh) FRESH=1 ;;
    *) echo "usage: $0 [--fresh]" >&2; exit 2 ;;
  esac
done

as_pg() {
  if [ "$(id -u)" = 0 ]; then runuser -u postgres -- "$@"; else "$@"; fi
}

port_open() { (exec 3<>"/dev/tcp/127.0.0.1/$1") 2>/dev/null; }

stop_standin() {
  if [ -f "$PIDFILE" ]; then
    local pid; pid="$(cat "$PIDFILE")"
    if kill -0 "$pid" 2>/dev/null; then kill "$pid" 2>/dev/null || true; fi
    for _ in $(seq 1 50); do kill -0 "$pid" 2>/dev/null || break; sleep 0.1; done
    rm -f "$PIDFILE"
  fi
}

if [ "$FRESH" = 1 ]; then
  stop_standin
  if [ -f "$PGDATA_DIR/PG_VERSION" ]; then
    as_pg "$PGBIN/pg_ctl" -D "$PGDATA_DIR" -m fast -w stop >/dev/null 2>&1 || true
  fi
  rm -rf "$PGDATA_DIR"
fi

# 1. cluster
if [ ! -f "$PGDATA_DIR/PG_VERSION" ]; then
  mkdir -p "$PGDATA_DIR"
  [ "$(id -u)" = 0 ] && chown postgres:postgres "$PGDATA_DIR"
  chmod 700 "$PGDATA_DIR"
  as_pg "$PGBIN/initdb" -D "$PGDATA_DIR" -E UTF8 --locale=C.UTF-8 --auth=trust -U postgres >/dev/null
fi

# 2. server
if ! as_pg "$PGBIN/pg_ctl" -D "$PGDATA_DIR" status >/dev/null 2>&1; then
  touch "$PGLOG"; [ "$(id -u)" = 0 ] && chown postgres "$PGLOG"
  as_pg "$PGBIN/pg_ctl" -D "$PGDATA_DIR" -l "$PGLOG" -w \
    -o "-c listen_addresses=127.0.0.1 -p $PGPORT -k /tmp" start >/dev/null
fi

PSQL=(as_pg "$PGBIN/psql" -h 127.0.0.1 -p "$PGPORT" -U postgres -v ON_ERROR_STOP=1 -q -X)

# 3. database
if [ -z "$("${PSQL[@]}" -d postgres -tAc "select 1 from pg_database where datname = '$DB'")" ]; then
  "${PSQL[@]}" -d postgres -c "create database $DB encoding 'UTF8' template template0" >/dev/null
  if [ -f "$SCHEMA_SQL" ]; then
    "${PSQL[@]}" -d "$DB" -f "$SCHEMA_SQL" >/dev/null
  fi
fi

# 4. the TDS stand-in
if ! port_open "$TDSPORT"; then
  stop_standin
  dotnet build "$PROJ" -c Release -nologo -v q >"$PARENT/mm60-standin-build.log" 2>&1 \
    || { cat "$PARENT/mm60-standin-build.log" >&2; exit 1; }
  DLL="$HERE/SqlServerStandIn/bin/Release/net10.0/SqlServerStandIn.dll"
  MM_TDS_PORT="$TDSPORT" MM_PGPORT="$PGPORT" nohup dotnet "$DLL" >>"$LOG" 2>&1 </dev/null &
  echo $! >"$PIDFILE"
  for _ in $(seq 1 300); do
    port_open "$TDSPORT" && break
    kill -0 "$(cat "$PIDFILE")" 2>/dev/null || { tail -20 "$LOG" >&2; exit 1; }
    sleep 0.1
  done
  port_open "$TDSPORT" || { echo "stand-in did not start, see $LOG" >&2; exit 1; }
fi

echo "SQL Server stand-in ready: localhost\\MULTIMARKER2010 -> TDS 127.0.0.1:$TDSPORT -> PostgreSQL 127.0.0.1:$PGPORT/$DB (log $LOG)"

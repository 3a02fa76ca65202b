#!/bin/bash
# Installs what is missing and prepares PostgreSQL, the ODBC DSN and a CUPS queue.
# Idempotent; run as root. Env: PRINTER_NAME (default receipt), DB_NAME (default mohaseb), DB_FRESH=1 (make the database anew).
set -euo pipefail
ROOT="$(cd "$(dirname "$0")/.." && pwd)"
export DEBIAN_FRONTEND=noninteractive LANG=C.UTF-8 LC_ALL=C.UTF-8
PRINTER_NAME="${PRINTER_NAME:-receipt}"
DB="${DB_NAME:-mohaseb}" DB_USER=mohaseb DB_PASS=mohaseb
DB_DIR="${DB_DIR:-$ROOT/001_part/db}"   # *.sql loaded once, when the database is created

# 1. Debian packages
PKGS="mono-complete mono-fastcgi-server4 nginx postgresql-15 unixodbc odbc-postgresql cups printer-driver-cups-pdf curl fonts-dejavu-core"
MISSING=""
for p in $PKGS; do
  dpkg -s "$p" 2>/dev/null | grep -q '^Status: install ok installed' || MISSING="$MISSING $p"
done
if [ -n "$MISSING" ]; then
  echo "setup: installing$MISSING"
  apt-get -o DPkg::Lock::Timeout=900 update -q
  apt-get -o DPkg::Lock::Timeout=900 install -y -q $MISSING </dev/null
fi

# The Arabic font the barcode sheet loads from ~/Content/times.ttf (DejaVu Sans has the Arabic presentation forms).
mkdir -p "$ROOT/001_part/src/Content"
cp -u /usr/share/fonts/truetype/dejavu/DejaVuSans.ttf "$ROOT/001_part/src/Content/times.ttf"

# 2. PostgreSQL 15
pg_lsclusters -h | grep -q '^15 *main ' || pg_createcluster 15 main
pg_lsclusters -h | grep -q '^15 *main .*online' || pg_ctlcluster 15 main start
for i in $(seq 1 30); do pg_isready -q -h 127.0.0.1 -p 5432 && break; sleep 1; done
pg_isready -h 127.0.0.1 -p 5432
psql_admin() { runuser -u postgres -- psql -v ON_ERROR_STOP=1 -qtAX "$@"; }
if [ -z "$(psql_admin -c "select 1 from pg_roles where rolname='$DB_USER'")" ]; then
  psql_admin -c "create role $DB_USER login password '$DB_PASS'"
fi
# The database is made anew when the schema files changed since it was loaded (their hash is its comment).
HASH=$(cat "$DB_DIR"/*.sql 2>/dev/null | md5sum | cut -c1-32)
if [ -n "$(psql_admin -c "select 1 from pg_database where datname='$DB'")" ] \
   && { [ "${DB_FRESH:-}" = 1 ] || [ "$(psql_admin -c "select shobj_description(oid,'pg_database') from pg_database where datname='$DB'")" != "$HASH" ]; }; then
  echo "setup: the schema changed (or DB_FRESH=1); making database $DB anew"
  psql_admin -c "drop database $DB with (force)"
fi
if [ -z "$(psql_admin -c "select 1 from pg_database where datname='$DB'")" ]; then
  psql_admin -c "create database $DB owner $DB_USER encoding 'UTF8' locale 'C.UTF-8' template template0"
  shopt -s nullglob
  for f in "$DB_DIR"/*.sql; do   # glob order = name order (C.UTF-8)
    echo "setup: loading $f"
    if ! PGPASSWORD=$DB_PASS PGCLIENTENCODING=UTF8 psql -h 127.0.0.1 -U $DB_USER -d $DB \
         -v ON_ERROR_STOP=1 -q -f "$f"; then
      echo "setup: $f failed; dropping database $DB so the next run starts over" >&2
      psql_admin -c "drop database $DB"
      exit 1
    fi
  done
  psql_admin -c "comment on database $DB is '$HASH'"
fi

# 3. ODBC DSN
grep -q '^\[PostgreSQL Unicode\]' /etc/odbcinst.ini 2>/dev/null \
  || odbcinst -i -d -f /usr/share/psqlodbc/odbcinst.ini.template
sed -i 's/^CommLog=1/CommLog=0/' /etc/odbcinst.ini   # else psqlodbc writes /tmp/psqlodbc_*.log
touch /etc/odbc.ini
awk 'BEGIN{s=0} /^\[/{s=($0=="['"$DB"']")} !s' /etc/odbc.ini > /etc/odbc.ini.tmp
cat >> /etc/odbc.ini.tmp <<INI
[$DB]
Description=mohaseb PostgreSQL database
Driver=PostgreSQL Unicode
Servername=127.0.0.1
Port=5432
Database=$DB
Username=$DB_USER
Password=$DB_PASS
CommLog=0
Debug=0
INI
mv /etc/odbc.ini.tmp /etc/odbc.ini

# 4. CUPS queue on cups-pdf (a failure here only warns)
setup_cups() {
  if ! lpstat -r 2>/dev/null | grep -q 'is running'; then
    cupsd </dev/null >/dev/null 2>&1
    for i in $(seq 1 20); do lpstat -r 2>/dev/null | grep -q 'is running' && break; sleep 0.5; done
  fi
  lpstat -p "$PRINTER_NAME" >/dev/null 2>&1 && return 0
  local ppd
  ppd=$(lpinfo -m 2>/dev/null | grep -i 'cups-pdf' | head -1 | cut -d' ' -f1)
  [ -n "$ppd" ] || { echo "no cups-pdf PPD found" >&2; return 1; }
  lpadmin -p "$PRINTER_NAME" -E -v cups-pdf:/ -m "$ppd" || return 1
  cupsenable "$PRINTER_NAME" && cupsaccept "$PRINTER_NAME" || return 1
  lpstat -d 2>/dev/null | grep -q 'default destination:' || lpadmin -d "$PRINTER_NAME"
}
setup_cups || echo "setup: WARNING: could not set up the CUPS printer '$PRINTER_NAME'" >&2

echo "setup: done"

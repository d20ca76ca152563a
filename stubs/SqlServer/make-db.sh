#!/bin/sh
# Stand-in for the SQL Server database: creates a fresh SQLite database file from schema.sql, seed.sql and
# then every seed_*.sql (the data of each portal) in name order (sqlite3 CLI). The stand-in server serves
# DIR/NAME.db as the database NAME when started with --data DIR (README). Usage: make-db.sh PATH   (an existing file at PATH is replaced)
set -eu
if [ $# -ne 1 ]; then
    echo "usage: $0 PATH" >&2
    exit 2
fi
here=$(cd "$(dirname "$0")" && pwd)
db=$1
mkdir -p "$(dirname "$db")"
rm -f "$db" "$db-wal" "$db-shm"
# the seeds in byte order of their names, whatever the locale (seed_report.sql before seed_report_a.sql)
LC_ALL=C
export LC_ALL
cat "$here/schema.sql" "$here/seed.sql" "$here"/seed_*.sql 2>/dev/null | sqlite3 -bail "$db" > /dev/null
echo "created $db"

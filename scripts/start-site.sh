#!/usr/bin/env bash
# Starts the web site (003_WebBuss/src): nginx on 127.0.0.1:$WEB_PORT in front of fastcgi-mono-server4
# on 127.0.0.1:$FASTCGI_PORT, and the SQL Server stand-in (stubs/SqlServer) on 127.0.0.1:$SQL_PORT with its
# databases in App_Data under the site root (WebBuss.db, made with stubs/SqlServer/make-db.sh when it is
# missing). Web.config's DefaultConnection names that port. Ctrl-C stops all three.
# Settings (environment): WEB_PORT (8080), FASTCGI_PORT (9000), SQL_PORT (1433), SITE_ROOT (003_WebBuss/src).
# Build first: dotnet build Backend.sln
set -euo pipefail

ROOT=$(cd "$(dirname "$0")/.." && pwd)
WEB_PORT=${WEB_PORT:-8080}
FASTCGI_PORT=${FASTCGI_PORT:-9000}
SQL_PORT=${SQL_PORT:-1433}
STANDIN="$ROOT/stubs/SqlServer/bin/Debug/net48/SqlServerStandIn.exe"
SITE_ROOT=$(cd "${SITE_ROOT:-$ROOT/003_WebBuss/src}" && pwd)
DB="$SITE_ROOT/App_Data/WebBuss.db"

if [ ! -f "$SITE_ROOT/bin/WebBuss.dll" ]; then
    echo "$SITE_ROOT/bin/WebBuss.dll is missing: run 'dotnet build 003_WebBuss/WebBuss.csproj' first." >&2
    exit 1
fi
if [ ! -f "$STANDIN" ]; then
    echo "$STANDIN is missing: run 'dotnet build Backend.sln' first." >&2
    exit 1
fi
if [ ! -f "$DB" ]; then
    mkdir -p "$SITE_ROOT/App_Data"
    bash "$ROOT/stubs/SqlServer/make-db.sh" "$DB"
fi

RUN=$(mktemp -d)
mkdir -p "$RUN/tmp"
cat > "$RUN/nginx.conf" <<CONF
user $(id -un);
worker_processes 1;
daemon off;
pid $RUN/nginx.pid;
error_log $RUN/error.log;
events { worker_connections 256; }
http {
    access_log $RUN/access.log;
    client_body_temp_path $RUN/tmp/body;
    fastcgi_temp_path $RUN/tmp/fastcgi;
    proxy_temp_path $RUN/tmp/proxy;
    uwsgi_temp_path $RUN/tmp/uwsgi;
    scgi_temp_path $RUN/tmp/scgi;
    client_max_body_size 8m;
    server {
        listen 127.0.0.1:$WEB_PORT;
        root $SITE_ROOT;
        location / {
            include /etc/nginx/fastcgi_params;
            fastcgi_param PATH_INFO "";
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_pass 127.0.0.1:$FASTCGI_PORT;
        }
    }
}
CONF

export MONO_IOMAP=all
mono "$STANDIN" --port "$SQL_PORT" --data "$SITE_ROOT/App_Data" &
SQL_PID=$!
for _ in $(seq 100); do
    (exec 3<>"/dev/tcp/127.0.0.1/$SQL_PORT") 2>/dev/null && break
    kill -0 "$SQL_PID" 2>/dev/null || { echo "the SQL Server stand-in did not start" >&2; exit 1; }
    sleep 0.1
done
cd "$SITE_ROOT"
fastcgi-mono-server4 --applications="/:$SITE_ROOT" --socket="tcp:127.0.0.1:$FASTCGI_PORT" &
FASTCGI_PID=$!
nginx -p "$RUN" -c "$RUN/nginx.conf" &
NGINX_PID=$!

stop() {
    trap - INT TERM EXIT
    kill "$NGINX_PID" "$FASTCGI_PID" "$SQL_PID" 2>/dev/null || true
    wait "$NGINX_PID" "$FASTCGI_PID" "$SQL_PID" 2>/dev/null || true
    rm -rf "$RUN"
}
trap stop INT TERM EXIT

echo "WebBuss: http://127.0.0.1:$WEB_PORT/ (Ctrl-C stops it)"
wait -n "$NGINX_PID" "$FASTCGI_PID" "$SQL_PID" || true

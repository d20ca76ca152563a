#!/usr/bin/env bash
# Starts the web site (003_WebBuss/src): nginx on 127.0.0.1:$WEB_PORT in front of fastcgi-mono-server4
# on 127.0.0.1:$FASTCGI_PORT. The SQL Server stand-in database (App_Data/WebBuss.db under the site
# root) is made with stubs/SqlServer/make-db.sh when it is missing. Ctrl-C stops both.
# Settings (environment): WEB_PORT (8080), FASTCGI_PORT (9000), SITE_ROOT (003_WebBuss/src).
# Build first: dotnet build 003_WebBuss/WebBuss.csproj
set -euo pipefail

ROOT=$(cd "$(dirname "$0")/.." && pwd)
WEB_PORT=${WEB_PORT:-8080}
FASTCGI_PORT=${FASTCGI_PORT:-9000}
SITE_ROOT=$(cd "${SITE_ROOT:-$ROOT/003_WebBuss/src}" && pwd)
DB="$SITE_ROOT/App_Data/WebBuss.db"

if [ ! -f "$SITE_ROOT/bin/WebBuss.dll" ]; then
    echo "$SITE_ROOT/bin/WebBuss.dll is missing: run 'dotnet build 003_WebBuss/WebBuss.csproj' first." >&2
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
# The server runs in the site root: Web.config's Data Source (App_Data/WebBuss.db) is relative to it.
cd "$SITE_ROOT"
fastcgi-mono-server4 --applications="/:$SITE_ROOT" --socket="tcp:127.0.0.1:$FASTCGI_PORT" &
FASTCGI_PID=$!
nginx -p "$RUN" -c "$RUN/nginx.conf" &
NGINX_PID=$!

stop() {
    trap - INT TERM EXIT
    kill "$NGINX_PID" "$FASTCGI_PID" 2>/dev/null || true
    wait "$NGINX_PID" "$FASTCGI_PID" 2>/dev/null || true
    rm -rf "$RUN"
}
trap stop INT TERM EXIT

echo "WebBuss: http://127.0.0.1:$WEB_PORT/ (Ctrl-C stops it)"
wait -n "$NGINX_PID" "$FASTCGI_PID" || true

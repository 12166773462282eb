#!/usr/bin/env bash
# Starts the WebMes example on http://127.0.0.1:${WEBMES_PORT:-8005}/mes.ashx : builds part 005, creates the
# PostgreSQL database webmes with the Oracle built-ins, schema and seed if missing, then runs the site under
# Mono's fastcgi-mono-server4 behind nginx. Run again to replace an earlier instance; "start.sh stop" stops it.
set -euo pipefail
here="$(cd "$(dirname "$0")" && pwd)"
repo="$(cd "$here/../.." && pwd)"
run="${WEBMES_RUN:-/tmp/webmes-example}"
port="${WEBMES_PORT:-8005}"
fcgi_port="${WEBMES_FCGI_PORT:-9005}"
export PGHOST="${PGHOST:-127.0.0.1}" PGPORT="${PGPORT:-5432}" PGUSER="${PGUSER:-curtain}" PGPASSWORD="${PGPASSWORD:-curtain}"

# Stop an earlier instance (only the processes this script started, by their pid files).
stop_pid() {
  [ -f "$1" ] || return 0
  local pid; pid="$(cat "$1")"; rm -f "$1"
  if [ -n "$pid" ] && kill "$pid" 2>/dev/null; then
    for _ in $(seq 50); do kill -0 "$pid" 2>/dev/null || return 0; sleep 0.1; done
    kill -9 "$pid" 2>/dev/null || true
  fi
}
stop_pid "$run/nginx.pid"
stop_pid "$run/fastcgi.pid"
[ "${1:-}" = stop ] && { echo "WebMes stopped"; exit 0; }

# Build part 005 (with 002 and 004).
dotnet build "$repo/ALVITIA.EvbeRel.WebMes/ALVITIA.EvbeRel.WebMes.csproj" -nologo -v q >/dev/null

# Database webmes: create if missing, then the Oracle built-ins, schema and seed (all idempotent).
psql -d postgres -tAc "SELECT 1 FROM pg_database WHERE datname = 'webmes'" | grep -q 1 || createdb webmes
psql -d webmes -q -v ON_ERROR_STOP=1 -f "$repo/stubs/Oracle.ManagedDataAccess/builtins.sql"
psql -d webmes -q -v ON_ERROR_STOP=1 -f "$repo/ALVITIA.EvbeRel.WebMes/sql/webmes.sql"

# Site: the example's files plus the built assemblies in bin/.
rm -rf "$run/site"; mkdir -p "$run/site/bin" "$run/logs"
cp "$here/Web.config" "$here/Global.asax" "$here/mes.ashx" "$run/site/"
cp "$repo/ALVITIA.EvbeRel.WebMes/bin/Debug/net48/"*.dll "$run/site/bin/"
cat > "$run/nginx.conf" <<CONF
pid $run/nginx.pid;
error_log $run/logs/nginx-error.log;
worker_processes 1;
events { worker_connections 64; }
http {
  access_log $run/logs/nginx-access.log;
  client_body_temp_path $run/logs/body;
  server {
    listen 127.0.0.1:$port;
    root $run/site;
    location / {
      include /etc/nginx/fastcgi_params;
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
      fastcgi_param PATH_INFO "";
      fastcgi_pass 127.0.0.1:$fcgi_port;
    }
  }
}
CONF

nohup fastcgi-mono-server4 /applications=/:"$run/site" /socket=tcp:127.0.0.1:"$fcgi_port" \
  >"$run/logs/fastcgi.log" 2>&1 </dev/null &
echo $! > "$run/fastcgi.pid"
nginx -p "$run" -c "$run/nginx.conf"

# Wait for the first answer (the first request compiles Global.asax and the handler).
for _ in $(seq 120); do
  if curl -sf "http://127.0.0.1:$port/mes.ashx?action=check" >/dev/null; then
    echo "WebMes running on http://127.0.0.1:$port/mes.ashx"; exit 0
  fi
  sleep 0.5
done
echo "WebMes did not answer; see $run/logs" >&2; exit 1

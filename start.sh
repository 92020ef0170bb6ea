#!/bin/bash
# Builds the site and starts it on http://127.0.0.1:8080/ : the SQL Server stand-in (stubs/SqlServer) on
# 127.0.0.1:14330, Debian's mono-fastcgi-server4 on 127.0.0.1:9000 and nginx in front of it.
# ./start.sh runs until Ctrl-C; ./start.sh --background leaves them running (./start.sh --stop stops them).
# The database file is $DATA_DIR/as3.db (default: .run/as3.db), made from web/App_Data/Schema.sql when missing.
set -e
cd "$(dirname "$0")"
ROOT=$PWD
RUN=$ROOT/.run
DATA_DIR=${DATA_DIR:-$RUN}

stop() {
  for f in "$RUN"/*.pid; do
    [ -f "$f" ] && kill "$(cat "$f")" 2>/dev/null || true
    rm -f "$f"
  done
}
# Waits until the check $2 succeeds, for up to 120 s while the process $3 runs; else stops all that was started and fails.
wait_for() {
  for i in $(seq 1 120); do
    eval "$2" && return 0
    kill -0 "$(cat "$RUN/$3.pid")" 2>/dev/null || break
    sleep 1
  done
  echo "$1 did not start; see $RUN/*.log" >&2
  stop
  exit 1
}
if [ "$1" = "--stop" ]; then stop; exit 0; fi
stop
mkdir -p "$RUN" "$DATA_DIR"
rm -f "$RUN"/*.log

dotnet build site/Site.csproj -nologo -v q
dotnet build stubs/SqlServer/SqlServer.csproj -c Release -nologo -v q

dotnet stubs/SqlServer/bin/Release/net10.0/SqlServer.dll 14330 "$DATA_DIR/as3.db" web/App_Data/Schema.sql > "$RUN/sqlserver.log" 2>&1 &
echo $! > "$RUN/sqlserver.pid"
wait_for "The SQL Server stand-in" 'grep -q listening "$RUN/sqlserver.log"' sqlserver

(cd web && MONO_IOMAP=all exec fastcgi-mono-server4 /applications=/:"$ROOT/web/" /socket=tcp:127.0.0.1:9000 /printlog=true) > "$RUN/fastcgi.log" 2>&1 &
echo $! > "$RUN/fastcgi.pid"

cat > "$RUN/nginx.conf" <<CONF
daemon off;
pid $RUN/nginx-master.run;
error_log $RUN/nginx-error.log;
events { worker_connections 64; }
http {
  access_log off;
  client_body_temp_path $RUN/nginx-body;
  fastcgi_temp_path $RUN/nginx-fastcgi;
  server {
    listen 127.0.0.1:8080;
    root $ROOT/web;
    location = / { return 302 /Login.aspx; }
    location ~ ^/(App_Data|bin)/ { deny all; }
    location / {
      include /etc/nginx/fastcgi_params;
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
      fastcgi_param PATH_INFO "";
      fastcgi_pass 127.0.0.1:9000;
    }
  }
}
CONF
nginx -c "$RUN/nginx.conf" -p "$RUN" > "$RUN/nginx.log" 2>&1 &
echo $! > "$RUN/nginx.pid"

wait_for "The site" 'curl -sf -o /dev/null http://127.0.0.1:8080/Login.aspx' fastcgi
echo "The site runs at http://127.0.0.1:8080/ (first login: admin / admin)"
if [ "$1" != "--background" ]; then
  trap stop EXIT
  wait
fi

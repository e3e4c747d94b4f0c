#!/bin/bash
# Starts the program: builds into web/bin, starts the project-local MariaDB, and serves web/ through
# mono-fastcgi-server4 behind nginx on 127.0.0.1:${SELVEZA_PORT:-8090}, with the SMS gateway stand-in on
# 127.0.0.1:${SELVEZA_SMS_PORT:-SELVEZA_PORT+100}.  "scripts/start.sh stop" stops it.
set -e
ROOT="$(cd "$(dirname "$0")/.." && pwd)"
RUN="$ROOT/.local/web"
PORT="${SELVEZA_PORT:-8090}"
FCGI="${SELVEZA_FCGI_PORT:-9010}"
SMS="${SELVEZA_SMS_PORT:-$((PORT + 100))}"
mkdir -p "$RUN"
if [ "$1" = "stop" ]; then
  [ -f "$RUN/nginx.pid" ] && kill "$(cat "$RUN/nginx.pid")" 2>/dev/null || true
  [ -f "$RUN/fastcgi.pid" ] && kill "$(cat "$RUN/fastcgi.pid")" 2>/dev/null || true
  [ -f "$RUN/sms.pid" ] && kill "$(cat "$RUN/sms.pid")" 2>/dev/null || true
  bash "$ROOT/scripts/mariadb.sh" stop
  exit 0
fi
dotnet build "$ROOT/SelveZa.csproj" -nologo -v:q -o "$ROOT/web/bin"
dotnet build "$ROOT/tests/Plugin/Plugin.csproj" -nologo -v:q # the example plug-in that web.config's AutoRunAction names
# web.config reads this file too: TestUrl is the address this start serves on.
echo "<appSettings><add key=\"TestUrl\" value=\"http://127.0.0.1:$PORT\" /></appSettings>" > "$RUN/appSettings.config"
bash "$ROOT/scripts/mariadb.sh" start
cat > "$RUN/nginx.conf" <<CONF
pid $RUN/nginx.pid;
error_log $RUN/nginx-error.log;
events { worker_connections 64; }
http {
  access_log $RUN/nginx-access.log;
  client_body_temp_path $RUN/body; fastcgi_temp_path $RUN/fastcgi; proxy_temp_path $RUN/proxy;
  uwsgi_temp_path $RUN/uwsgi; scgi_temp_path $RUN/scgi;
  client_max_body_size 50m;
  server {
    listen 127.0.0.1:$PORT;
    root $ROOT/web;
    location / {
      fastcgi_pass 127.0.0.1:$FCGI;
      include /etc/nginx/fastcgi_params;
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
      fastcgi_param PATH_INFO "";
    }
  }
}
CONF
MONO_IOMAP=all nohup fastcgi-mono-server4 /applications=/:"$ROOT/web/" /socket=tcp:127.0.0.1:$FCGI > "$RUN/fastcgi.log" 2>&1 &
echo $! > "$RUN/fastcgi.pid"
nohup python3 "$ROOT/stubs/SmsGateway/sms_gateway.py" "$SMS" > "$RUN/sms.log" 2>&1 &
echo $! > "$RUN/sms.pid"
nginx -c "$RUN/nginx.conf"
echo "serving http://127.0.0.1:$PORT/ytbase/system/default.aspx"

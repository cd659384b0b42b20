#!/usr/bin/env bash
# Builds the access-control web service (001) and starts it on 127.0.0.1: MariaDB and the SQL Server stand-in
# (stubs/SqlServer/start.sh, with the database Web.config names), fastcgi-mono-server4 serving the build folder
# bin[.BuildSlot]/Debug on 127.0.0.1:ACCESSCONTROL_FASTCGI_PORT (19081), nginx on 127.0.0.1:ACCESSCONTROL_PORT (18081).
# Run files (nginx.conf, pids, logs, event log files) go to /tmp/accesscontrol-PORT; stop.sh stops it.
set -euo pipefail
cd "$(dirname "$0")"
port=${ACCESSCONTROL_PORT:-18081}
fcgiport=${ACCESSCONTROL_FASTCGI_PORT:-19081}
run=/tmp/accesscontrol-$port
mkdir -p "$run/eventlog"
bash ../stubs/SqlServer/start.sh
db=$(sed -n 's/.*key="databasename" value="\([^"]*\)".*/\1/p' Web.config)
mariadb -e "CREATE DATABASE IF NOT EXISTS \`$db\`"
# the schema and procedures (Database/*.sql, in name order); the sample data in Database/Sample is loaded by hand
for f in Database/*.sql; do mariadb "$db" <"$f"; done
dotnet build AccessControl.csproj -nologo -v q -clp:ErrorsOnly >"$run/build.log" || { cat "$run/build.log"; exit 1; }
app=$PWD/bin${BuildSlot:+.$BuildSlot}/Debug
if ! { [ -f "$run/fastcgi.pid" ] && kill -0 "$(cat "$run/fastcgi.pid")" 2>/dev/null; }; then
    MONO_EVENTLOG_TYPE=local:$run/eventlog nohup fastcgi-mono-server4 /applications=/:"$app" \
        /socket=tcp:127.0.0.1:$fcgiport >"$run/fastcgi.log" 2>&1 &
    echo $! >"$run/fastcgi.pid"
fi
cat >"$run/nginx.conf" <<CONF
pid $run/nginx.pid;
error_log $run/nginx-error.log;
events {}
http {
    access_log $run/nginx-access.log;
    client_body_temp_path $run/body; fastcgi_temp_path $run/fastcgi; proxy_temp_path $run/proxy;
    uwsgi_temp_path $run/uwsgi; scgi_temp_path $run/scgi;
    server {
        listen 127.0.0.1:$port;
        root $app;
        location / {
            include /etc/nginx/fastcgi_params;
            fastcgi_param PATH_INFO "";
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_pass 127.0.0.1:$fcgiport;
        }
    }
}
CONF
[ -f "$run/nginx.pid" ] && kill -0 "$(cat "$run/nginx.pid")" 2>/dev/null || nginx -c "$run/nginx.conf" -p "$run"
# the first request loads the application; wait until /Version answers
for _ in $(seq 90); do
    curl -sf "http://127.0.0.1:$port/Version" >/dev/null 2>&1 && { echo "Access-control web service on http://127.0.0.1:$port/"; exit 0; }
    sleep 2
done
echo "The web service did not answer; see $run/fastcgi.log and $run/nginx-error.log" >&2
exit 1

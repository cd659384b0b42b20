#!/usr/bin/env bash
# Starts MariaDB (when it is not running), makes sure the login the stand-in passes on exists, builds the
# SQL Server stand-in and starts it in the background on 127.0.0.1 (port: SQLSERVER_STANDIN_PORT, else 14330).
# Login: SQLSERVER_STANDIN_LOGIN / SQLSERVER_STANDIN_LOGIN_PASSWORD (default leisure / leisure).
# Pid file /tmp/sqlserver-standin-PORT.pid, log /tmp/sqlserver-standin-PORT.log; stop.sh stops it.
set -euo pipefail
cd "$(dirname "$0")"
port=${SQLSERVER_STANDIN_PORT:-14330}
login=${SQLSERVER_STANDIN_LOGIN:-leisure}
password=${SQLSERVER_STANDIN_LOGIN_PASSWORD:-leisure}
if ! mariadb-admin ping >/dev/null 2>&1; then
    service mariadb start >/dev/null
    for _ in $(seq 30); do mariadb-admin ping >/dev/null 2>&1 && break; sleep 1; done
fi
# SQL Server's master catalog is an empty database here
mariadb -e "CREATE DATABASE IF NOT EXISTS master;
            CREATE USER IF NOT EXISTS '$login'@'%' IDENTIFIED BY '$password';
            CREATE USER IF NOT EXISTS '$login'@'localhost' IDENTIFIED BY '$password';
            GRANT ALL ON *.* TO '$login'@'%' WITH GRANT OPTION; GRANT ALL ON *.* TO '$login'@'localhost' WITH GRANT OPTION;"
pidfile=/tmp/sqlserver-standin-$port.pid
if [ -f "$pidfile" ] && kill -0 "$(cat "$pidfile")" 2>/dev/null; then exit 0; fi
dotnet build SqlServerStandIn.csproj -nologo -v q -clp:ErrorsOnly >/tmp/sqlserver-standin-build.log || { cat /tmp/sqlserver-standin-build.log; exit 1; }
exe=bin${BuildSlot:+.$BuildSlot}/Debug/SqlServerStandIn.exe
SQLSERVER_STANDIN_PORT=$port nohup mono "$exe" >"/tmp/sqlserver-standin-$port.log" 2>&1 &
echo $! >"$pidfile"
for _ in $(seq 30); do
    (echo >"/dev/tcp/127.0.0.1/$port") 2>/dev/null && { echo "SQL Server stand-in on 127.0.0.1:$port (pid $(cat "$pidfile"))"; exit 0; }
    sleep 1
done
echo "SQL Server stand-in did not start; see /tmp/sqlserver-standin-$port.log" >&2
exit 1

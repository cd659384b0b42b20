#!/usr/bin/env bash
# Builds the security service stand-in and starts it in the background on 127.0.0.1
# (port: SECURITY_STANDIN_PORT, else 18090; App.config's Port when the exe is run by hand). Its services are then
# http://127.0.0.1:PORT/Services/AuthenticationService.svc and .../SecurityAdminService.svc.
# Pid file /tmp/security-standin-PORT.pid, log /tmp/security-standin-PORT.log; stop.sh stops it.
set -euo pipefail
cd "$(dirname "$0")"
port=${SECURITY_STANDIN_PORT:-18090}
pidfile=/tmp/security-standin-$port.pid
if [ -f "$pidfile" ] && kill -0 "$(cat "$pidfile")" 2>/dev/null; then exit 0; fi
dotnet build SecurityServiceStandIn.csproj -nologo -v q -clp:ErrorsOnly >/dev/null
exe=bin${BuildSlot:+.$BuildSlot}/Debug/SecurityServiceStandIn.exe
SECURITY_STANDIN_PORT=$port nohup mono "$exe" >"/tmp/security-standin-$port.log" 2>&1 &
echo $! >"$pidfile"
for _ in $(seq 30); do
    (echo >"/dev/tcp/127.0.0.1/$port") 2>/dev/null && { echo "Security service stand-in on 127.0.0.1:$port (pid $(cat "$pidfile"))"; exit 0; }
    sleep 1
done
echo "Security service stand-in did not start; see /tmp/security-standin-$port.log" >&2
exit 1

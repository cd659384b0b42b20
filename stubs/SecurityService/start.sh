#!/usr/bin/env bash
# Builds the security service stand-in and starts it in the background on 127.0.0.1
# (port: SECURITY_STANDIN_PORT, else 18090; App.config's Port when the exe is run by hand). Its services are then
# http://127.0.0.1:PORT/Services/AuthenticationService.svc and .../SecurityAdminService.svc.
# With SECURITY_STANDIN_HTTPSPORT set they are served at https://127.0.0.1:HTTPSPORT/Services/... too, with a
# self-signed certificate for 127.0.0.1 made here once (/tmp/security-standin-PORT/cert.pem, for clients to trust)
# and handed to Mono's HttpListener as .mono/httplistener/HTTPSPORT.cer/.pvk under the stand-in's XDG_CONFIG_HOME.
# Pid file /tmp/security-standin-PORT.pid, log /tmp/security-standin-PORT.log; stop.sh stops it.
set -euo pipefail
cd "$(dirname "$0")"
port=${SECURITY_STANDIN_PORT:-18090}
pidfile=/tmp/security-standin-$port.pid
if [ -f "$pidfile" ] && kill -0 "$(cat "$pidfile")" 2>/dev/null; then exit 0; fi
dotnet build SecurityServiceStandIn.csproj -nologo -v q -clp:ErrorsOnly >/dev/null
exe=bin${BuildSlot:+.$BuildSlot}/Debug/SecurityServiceStandIn.exe
dir=/tmp/security-standin-$port
if [ -n "${SECURITY_STANDIN_HTTPSPORT:-}" ]; then
    certs=$dir/.mono/httplistener; mkdir -p "$certs"
    [ -f "$dir/cert.pem" ] || openssl req -x509 -newkey rsa:2048 -nodes -keyout "$dir/key.pem" -out "$dir/cert.pem" -days 365 \
        -subj /CN=127.0.0.1 -addext subjectAltName=IP:127.0.0.1 2>/dev/null
    openssl x509 -in "$dir/cert.pem" -outform DER -out "$certs/$SECURITY_STANDIN_HTTPSPORT.cer"
    openssl rsa -in "$dir/key.pem" -outform PVK -pvk-none -out "$certs/$SECURITY_STANDIN_HTTPSPORT.pvk" 2>/dev/null
    export XDG_CONFIG_HOME=$dir
fi
SECURITY_STANDIN_PORT=$port nohup mono "$exe" >"/tmp/security-standin-$port.log" 2>&1 &
echo $! >"$pidfile"
for _ in $(seq 30); do
    (echo >"/dev/tcp/127.0.0.1/$port") 2>/dev/null && { echo "Security service stand-in on 127.0.0.1:$port (pid $(cat "$pidfile"))"; exit 0; }
    sleep 1
done
echo "Security service stand-in did not start; see /tmp/security-standin-$port.log" >&2
exit 1

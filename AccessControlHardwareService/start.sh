#!/usr/bin/env bash
# Starts the hardware service (011) the way a Windows service starts here: mono-service --no-daemon, in the
# background, with HW_SERVICE_DIR (default /tmp/accesscontrol-hw) as its working directory, where it opens its
# COM ports by name (stubs/DoorBoard links its pseudo-terminal there as COM1). Settings: App.config, built as
# AccessControlHardwareService.exe.config beside the exe. In HW_SERVICE_DIR: service.lock (the pid),
# service.out, eventlog/ (the service's log: Mono's file event log). stop.sh stops it.
set -euo pipefail
cd "$(dirname "$0")"
dir=${HW_SERVICE_DIR:-/tmp/accesscontrol-hw}
mkdir -p "$dir"
lock=$dir/service.lock
if [ -s "$lock" ] && kill -0 "$(cat "$lock")" 2>/dev/null; then echo "hardware service already running (pid $(cat "$lock"))"; exit 0; fi
dotnet build AccessControlHardwareService.csproj -nologo -v q -clp:ErrorsOnly >"$dir/build.log" || { cat "$dir/build.log"; exit 1; }
exe=$PWD/bin${BuildSlot:+.$BuildSlot}/Debug/AccessControlHardwareService.exe
# WebApiUrl: 001 on ACCESSCONTROL_PORT when that is set (as for 001's start.sh), else App.config's
[ -z "${ACCESSCONTROL_PORT:-}" ] || sed -i "s#\(key=\"WebApiUrl\" value=\"\)[^\"]*#\1http://127.0.0.1:$ACCESSCONTROL_PORT/#" "$exe.config"
# A pseudo-terminal has no modem lines: Mono's SerialPort.Open sets DTR and RTS through set_signal of
# MonoPosixHelper, whose ioctls a pty refuses. This copy of Mono's config maps set_signal to
# get_bytes_in_buffer of the same library, an ioctl that a terminal answers.
sed 's#</configuration>#<dllmap dll="MonoPosixHelper"><dllentry dll="libMonoPosixHelper.so" name="set_signal" target="get_bytes_in_buffer"/></dllmap>\n</configuration>#' \
    /etc/mono/config >"$dir/mono.config"
rm -f "$lock"
MONO_CONFIG=$dir/mono.config MONO_EVENTLOG_TYPE=local:$dir/eventlog COMPUTERNAME=${COMPUTERNAME:-$(hostname)} \
    nohup mono-service --no-daemon -d:"$dir" -l:"$lock" "$exe" >"$dir/service.out" 2>&1 &
for _ in $(seq 20); do
    [ -s "$lock" ] && { echo "hardware service started (pid $(cat "$lock")); log in $dir/eventlog"; exit 0; }
    sleep 0.5
done
echo "hardware service did not start; see $dir/service.out" >&2
exit 1

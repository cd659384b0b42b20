#!/usr/bin/env bash
# Stops what start.sh started: nginx and fastcgi-mono-server4 (by their pid files) and, with --all, the
# SQL Server stand-in and MariaDB too.
cd "$(dirname "$0")"
run=/tmp/accesscontrol-${ACCESSCONTROL_PORT:-18081}
[ -f "$run/nginx.pid" ] && nginx -c "$run/nginx.conf" -p "$run" -s stop 2>/dev/null
if [ -f "$run/fastcgi.pid" ]; then kill "$(cat "$run/fastcgi.pid")" 2>/dev/null; rm -f "$run/fastcgi.pid"; fi
if [ "${1:-}" = "--all" ]; then bash ../stubs/SqlServer/stop.sh --mariadb; fi
exit 0

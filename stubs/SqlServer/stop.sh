#!/usr/bin/env bash
# Stops the SQL Server stand-in that start.sh started (by its pid file) and, with --mariadb, MariaDB too.
cd "$(dirname "$0")"
pidfile=/tmp/sqlserver-standin-${SQLSERVER_STANDIN_PORT:-14330}.pid
if [ -f "$pidfile" ]; then kill "$(cat "$pidfile")" 2>/dev/null; rm -f "$pidfile"; fi
if [ "${1:-}" = "--mariadb" ]; then service mariadb stop >/dev/null 2>&1; fi
exit 0

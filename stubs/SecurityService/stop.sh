#!/usr/bin/env bash
# Stops the security service stand-in that start.sh started (by its pid file).
pidfile=/tmp/security-standin-${SECURITY_STANDIN_PORT:-18090}.pid
if [ -f "$pidfile" ]; then kill "$(cat "$pidfile")" 2>/dev/null; rm -f "$pidfile"; fi
exit 0

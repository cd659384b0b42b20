#!/usr/bin/env bash
# Stops the hardware service that start.sh started: SIGTERM, on which mono-service runs the service's OnStop.
dir=${HW_SERVICE_DIR:-/tmp/accesscontrol-hw}
pid=$(cat "$dir/service.lock" 2>/dev/null) || { echo "hardware service not running"; exit 0; }
kill -TERM "$pid" 2>/dev/null || { echo "hardware service not running"; exit 0; }
for _ in $(seq 30); do kill -0 "$pid" 2>/dev/null || { echo "hardware service stopped"; exit 0; }; sleep 1; done
echo "hardware service (pid $pid) still running" >&2
exit 1

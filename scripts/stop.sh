#!/bin/bash
# Stops the nginx and fastcgi-mono-server4 that start.sh started (pid files in $RUN_DIR).
RUN_DIR="${RUN_DIR:-/tmp/mohaseb-run}"
for name in nginx fastcgi; do
  pid=$(cat "$RUN_DIR/$name.pid" 2>/dev/null) || continue
  # only a live process that is still ours (nginx, or mono running fastcgi-mono-server4)
  if [ -n "$pid" ] && grep -qaE 'nginx|fastcgi-mono-server' "/proc/$pid/cmdline" 2>/dev/null; then
    kill "$pid" 2>/dev/null
    for i in $(seq 1 50); do kill -0 "$pid" 2>/dev/null || break; sleep 0.1; done
    kill -9 "$pid" 2>/dev/null
  fi
  rm -f "$RUN_DIR/$name.pid"
done
exit 0

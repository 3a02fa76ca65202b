#!/bin/bash
# Sets up, builds and starts the site: nginx on 127.0.0.1:$PORT -> fastcgi-mono-server4 on 127.0.0.1:$FCGI_PORT.
# Env: PORT (8080), FCGI_PORT (9000), RUN_DIR (/tmp/mohaseb-run), PRINTER_NAME (receipt), WAIT_SECS (180),
#      SKIP_SETUP=1, SKIP_BUILD=1, MONO_ENV_OPTIONS (--debug).
set -euo pipefail
ROOT="$(cd "$(dirname "$0")/.." && pwd)"
WEBROOT="$ROOT/001_part/src"
export PORT="${PORT:-8080}" FCGI_PORT="${FCGI_PORT:-9000}" RUN_DIR="${RUN_DIR:-/tmp/mohaseb-run}"
export LANG=C.UTF-8 LC_ALL=C.UTF-8

[ "${SKIP_SETUP:-}" = 1 ] || "$ROOT/scripts/setup.sh"
if [ "${SKIP_BUILD:-}" != 1 ] && [ -f "$WEBROOT/web.csproj" ]; then
  dotnet build "$WEBROOT/web.csproj" -c Release -nologo
fi
"$ROOT/scripts/stop.sh"

mkdir -p "$RUN_DIR" "$WEBROOT/UploadFiles"
sed -e "s|@PORT@|$PORT|g; s|@FCGI_PORT@|$FCGI_PORT|g; s|@WEBROOT@|$WEBROOT|g; s|@RUN@|$RUN_DIR|g" \
  "$ROOT/scripts/nginx.conf" > "$RUN_DIR/nginx.conf"

export MONO_IOMAP=all MONO_ENV_OPTIONS="${MONO_ENV_OPTIONS:---debug}"
cd "$WEBROOT"
nohup setsid fastcgi-mono-server4 /applications=/:"$WEBROOT" /socket=tcp:127.0.0.1:$FCGI_PORT \
  /printlog /loglevels=Standard \
  </dev/null >"$RUN_DIR/fastcgi.out" 2>&1 &
echo $! > "$RUN_DIR/fastcgi.pid"
nohup setsid nginx -p "$RUN_DIR" -c "$RUN_DIR/nginx.conf" -e "$RUN_DIR/nginx-error.log" \
  </dev/null >"$RUN_DIR/nginx.out" 2>&1 &
echo $! > "$RUN_DIR/nginx.pid"

URL="http://127.0.0.1:$PORT/"
echo "start: waiting for $URL (the first request compiles, this can take a while)"
DEADLINE=$((SECONDS + ${WAIT_SECS:-180}))
while [ $SECONDS -lt $DEADLINE ]; do
  code=$(curl -s -o /dev/null -w '%{http_code}' --max-time $((DEADLINE - SECONDS + 1)) "$URL" || true)
  case "$code" in 000|502|504) ;; *) echo "start: $URL answers (HTTP $code)"; exit 0 ;; esac
  for f in fastcgi nginx; do
    if ! kill -0 "$(cat "$RUN_DIR/$f.pid")" 2>/dev/null; then
      echo "start: $f died; see $RUN_DIR" >&2; tail -20 "$RUN_DIR/$f.out" "$RUN_DIR/$f-error.log" 2>/dev/null >&2; exit 1
    fi
  done
  sleep 1
done
echo "start: $URL did not answer in time; logs in $RUN_DIR" >&2
exit 1

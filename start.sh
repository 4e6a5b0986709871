#!/usr/bin/env bash
# Builds the site and serves it on http://127.0.0.1:8080: PostgreSQL, fastcgi-mono-server4 on
# 127.0.0.1:9123 and nginx in front of it, all bound to 127.0.0.1. Logs go to run/.
set -euo pipefail
cd "$(dirname "$0")"
ROOT=$(pwd)
RUN=$ROOT/run
mkdir -p "$RUN"
bash deploy/db.sh lanravia
dotnet build src/Security.csproj -nologo -v q
if [ -f "$RUN/nginx.pid" ]; then nginx -c "$RUN/nginx.conf" -s stop 2>/dev/null || true; fi
if [ -f "$RUN/fastcgi.pid" ]; then kill "$(cat "$RUN/fastcgi.pid")" 2>/dev/null || true; sleep 1; fi
sed -e "s#@ROOT@#$ROOT#g" -e "s#@RUN@#$RUN#g" deploy/nginx.conf > "$RUN/nginx.conf"
MONO_IOMAP=all nohup fastcgi-mono-server4 /applications=/:"$ROOT/src" /socket=tcp:127.0.0.1:9123 \
  > "$RUN/fastcgi.log" 2>&1 &
echo $! > "$RUN/fastcgi.pid"
nginx -c "$RUN/nginx.conf"
for i in $(seq 1 60); do
  if curl -sf http://127.0.0.1:8080/oauth/CollectiveOAuth_ELEME/verification >/dev/null; then
    echo "Site running on http://127.0.0.1:8080"; exit 0
  fi
  sleep 2
done
echo "The site did not answer; see $RUN/fastcgi.log" >&2
exit 1

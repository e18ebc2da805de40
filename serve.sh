#!/bin/bash
# Builds the site and serves it on 127.0.0.1:PORT (default 8080) until Ctrl-C:
# fastcgi-mono-server4 under the zh_CN.GBK locale behind nginx, with nginx.conf.
# SITE_ROOT=DIR serves a copy of the built site instead of src/, without building.
set -e
here=$(cd "$(dirname "$0")" && pwd)
port=${1:-8080}
fcgi_port=${FCGI_PORT:-$((port + 1))}
site=${SITE_ROOT:-$here/src}
site=${site%/}
if [ -z "$SITE_ROOT" ]; then
    dotnet build "$here/src/eldaria.web.csproj" -nologo -v q
fi
[ -f "$site/App_Data/eldaria.db" ] || sqlite3 "$site/App_Data/eldaria.db" < "$here/src/App_Data/eldaria.sql"
run=$(mktemp -d)
sed -e "s#@RUN@#$run#g" -e "s#@PORT@#$port#g" -e "s#@FCGI_PORT@#$fcgi_port#g" -e "s#@SITE@#$site#g" \
    "$here/nginx.conf" > "$run/nginx.conf"
LANG=zh_CN.GBK LC_ALL=zh_CN.GBK fastcgi-mono-server4 --applications=/:"$site" --socket=tcp:127.0.0.1:$fcgi_port &
mono_pid=$!
nginx -c "$run/nginx.conf" -e "$run/error.log" &
nginx_pid=$!
trap 'kill $mono_pid $nginx_pid 2>/dev/null; wait; rm -rf "$run"' EXIT
trap 'exit 0' INT TERM
echo "serving $site on http://127.0.0.1:$port/"
wait -n

#!/bin/bash
# Serves one ASP.NET app folder (.asmx/.aspx stand-ins) on 127.0.0.1:<port>:
# fastcgi-mono-server4 behind nginx (config nginx/serve.conf), both kept in a temp run folder of
# their own, so several instances can run side by side. Runs in the foreground until stopped
# (Ctrl-C or SIGTERM), then stops both servers.
# Usage: stubs/serve.sh <app-folder> <port>
set -e
if [ $# -ne 2 ]; then
    echo "usage: $0 <app-folder> <port>" >&2
    exit 2
fi
app=$(cd "$1" && pwd)
port=$2
here=$(cd "$(dirname "$0")" && pwd)
run=$(mktemp -d -t "serve-$port.XXXXXX")
sed -e "s|@PORT@|$port|g" -e "s|@ROOT@|$app|g" -e "s|@RUN@|$run|g" "$here/nginx/serve.conf" > "$run/nginx.conf"

stop()
{
    kill $web $fastcgi 2>/dev/null
    wait
    rm -rf "$run"
}
trap 'stop; exit 0' INT TERM
fastcgi-mono-server4 --applications="/:$app" --socket=unix --filename="$run/fastcgi.sock" &
fastcgi=$!
nginx -p "$run" -e "$run/error.log" -c "$run/nginx.conf" &
web=$!
echo "serving $app on http://127.0.0.1:$port/"
wait -n || true
echo "a server ended; stopping" >&2
cat "$run/error.log" >&2
stop
exit 1

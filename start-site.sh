#!/usr/bin/env bash
# Serves a Web Forms site folder on 127.0.0.1:PORT: an Xvfb display (the pages may create
# Windows Forms controls), fastcgi-mono-server4 with MONO_IOMAP=all (the pages build paths with
# backslashes), and nginx with its own config and temp paths in front of it. Ctrl-C, or ending
# this script's process, stops all three.
#   usage: ./start-site.sh SITE_FOLDER PORT
set -eu
if [ $# -ne 2 ]; then
    echo "usage: $0 SITE_FOLDER PORT" >&2
    exit 2
fi
site=$(cd "$1" && pwd)
port=$2
run=$(mktemp -d /tmp/start-site.XXXXXX)
pids=()

stop() {
    trap - EXIT INT TERM
    for pid in "${pids[@]}"; do
        kill "$pid" 2>/dev/null || true
    done
    wait 2>/dev/null || true
    rm -rf "$run"
}
trap stop EXIT
trap 'exit 130' INT
trap 'exit 143' TERM

Xvfb -displayfd 3 -nolisten tcp -screen 0 1024x768x24 3>"$run/display" 2>"$run/xvfb.log" &
pids+=($!)
for _ in $(seq 100); do
    [ -s "$run/display" ] && break
    sleep 0.1
done
export DISPLAY=":$(cat "$run/display")"
export MONO_IOMAP=all

fastcgi-mono-server4 --applications="/:$site" --socket="unix:$run/fastcgi.sock" \
    --logfile="$run/fastcgi.log" &
pids+=($!)

user=""
[ "$(id -u)" = 0 ] && user="user root;"
cat > "$run/nginx.conf" <<EOF
$user
daemon off;
pid $run/nginx.pid;
error_log $run/nginx-error.log;
events {}
http {
    access_log off;
    client_body_temp_path $run/body;
    fastcgi_temp_path $run/fastcgi;
    proxy_temp_path $run/proxy;
    uwsgi_temp_path $run/uwsgi;
    scgi_temp_path $run/scgi;
    server {
        listen 127.0.0.1:$port;
        root $site;
        location / {
            include /etc/nginx/fastcgi_params;
            fastcgi_param PATH_INFO "";
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_pass unix:$run/fastcgi.sock;
        }
    }
}
EOF
nginx -c "$run/nginx.conf" -e "$run/nginx-error.log" &
pids+=($!)
echo "Serving $site on http://127.0.0.1:$port/ (Ctrl-C stops it)"
wait -n "${pids[@]}" || true
echo "A server stopped; its logs end with:" >&2
tail -n 20 "$run"/*.log >&2

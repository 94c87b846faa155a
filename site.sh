#!/bin/bash
# Starts or stops the demo site: PostgreSQL, fastcgi-mono-server4 and nginx, all on 127.0.0.1.
#   bash site.sh start    create the database when missing, start all three, print the address
#   bash site.sh stop     stop all three
# Ports: PG_PORT (5544, the port web.config names), FCGI_PORT (9090), WEB_PORT (8090).
# Everything the site writes at run time goes to .run/ (the database too, where user postgres can reach it).
set -e

ROOT="$(cd "$(dirname "$0")" && pwd)"
RUN="$ROOT/.run"
SITE="$ROOT/WebSchedulerDemo/src"
PGDATA="$RUN/pg"
# PostgreSQL runs as user postgres, who must reach its data folder: a checkout that user can't
# reach (under /root, say) keeps the cluster in /var/tmp instead.
if [ "$(id -u)" = 0 ] && ! runuser -u postgres -- test -x "$ROOT"; then
    PGDATA="/var/tmp/privotra-pg-$(printf %s "$ROOT" | md5sum | cut -c1-8)"
fi
PGBIN=/usr/lib/postgresql/15/bin
PG_PORT="${PG_PORT:-5544}"
FCGI_PORT="${FCGI_PORT:-9090}"
WEB_PORT="${WEB_PORT:-8090}"
export MONO_IOMAP=all

# PostgreSQL refuses to run as root, so root runs it as user postgres.
as_pg() {
    if [ "$(id -u)" = 0 ]; then runuser -u postgres -- "$@"; else "$@"; fi
}

# Stops the process whose ID is in the given file, if it still runs.
stop_pid() {
    local pid
    [ -f "$1" ] || return 0
    pid="$(cat "$1")"
    if kill -0 "$pid" 2>/dev/null; then
        kill "$pid" 2>/dev/null || true
        for i in $(seq 50); do kill -0 "$pid" 2>/dev/null || break; sleep 0.2; done
        kill -9 "$pid" 2>/dev/null || true
    fi
    rm -f "$1"
}

stop() {
    stop_pid "$RUN/nginx.pid"
    stop_pid "$RUN/fastcgi.pid"
    if [ -f "$PGDATA/postmaster.pid" ]; then
        as_pg "$PGBIN/pg_ctl" -D "$PGDATA" -m fast -w stop >/dev/null 2>&1 || true
    fi
}

start() {
    stop
    mkdir -p "$RUN"

    if [ ! -f "$PGDATA/PG_VERSION" ]; then
        mkdir -p "$PGDATA"
        [ "$(id -u)" = 0 ] && chown postgres: "$PGDATA"
        chmod 700 "$PGDATA"
        as_pg "$PGBIN/initdb" -D "$PGDATA" -A trust -U postgres >"$RUN/initdb.log"
    fi
    as_pg "$PGBIN/pg_ctl" -D "$PGDATA" -l "$PGDATA/server.log" -w \
        -o "-p $PG_PORT -k $PGDATA -c listen_addresses=127.0.0.1" start >/dev/null

    local psql="$PGBIN/psql -h 127.0.0.1 -p $PG_PORT -U postgres -v ON_ERROR_STOP=1 -q"
    if [ "$($psql -d postgres -tAc "SELECT 1 FROM pg_database WHERE datname = 'planner'")" != 1 ]; then
        $psql -d postgres -c "CREATE DATABASE planner"
        $psql -d planner -f "$SITE/App_Data/schema.sql" -f "$SITE/App_Data/seed.sql" >/dev/null
    fi

    fastcgi-mono-server4 /applications=/:"$SITE" /socket=tcp:127.0.0.1:"$FCGI_PORT" \
        >"$RUN/fastcgi.log" 2>&1 </dev/null &
    echo $! >"$RUN/fastcgi.pid"

    mkdir -p "$RUN/nginx-temp"
    cat >"$RUN/nginx.conf" <<EOF
daemon off;
worker_processes 1;
pid $RUN/nginx.pid;
error_log $RUN/nginx-error.log;
events { worker_connections 64; }
http {
    access_log $RUN/nginx-access.log;
    client_body_temp_path $RUN/nginx-temp/body;
    proxy_temp_path $RUN/nginx-temp/proxy;
    fastcgi_temp_path $RUN/nginx-temp/fastcgi;
    uwsgi_temp_path $RUN/nginx-temp/uwsgi;
    scgi_temp_path $RUN/nginx-temp/scgi;
    server {
        listen 127.0.0.1:$WEB_PORT;
        location / {
            root $SITE;
            index Default.aspx;
            fastcgi_index Default.aspx;
            fastcgi_pass 127.0.0.1:$FCGI_PORT;
            include /etc/nginx/fastcgi_params;
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_param PATH_INFO "";
        }
    }
}
EOF
    nginx -c "$RUN/nginx.conf" -p "$RUN" -e "$RUN/nginx-error.log" >>"$RUN/nginx-error.log" 2>&1 </dev/null &

    # The first request compiles the pages, so it can take a while.
    local url="http://127.0.0.1:$WEB_PORT/db/Default.aspx" code=000
    for i in $(seq 120); do
        code="$(curl -s -o /dev/null -w '%{http_code}' "$url" || true)"
        case "$code" in 000|502|503|504) sleep 1 ;; *) break ;; esac
    done
    if [ "$code" != 200 ]; then
        echo "site did not answer with 200 (got $code); see $RUN/*.log" >&2
        exit 1
    fi
    echo "Site: http://127.0.0.1:$WEB_PORT/  pages: /db/Default.aspx  /xml/default.aspx"
}

case "$1" in
    start) start ;;
    stop) stop ;;
    *) echo "usage: bash site.sh start|stop" >&2; exit 2 ;;
esac

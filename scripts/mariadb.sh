#!/bin/bash
# Project-local MariaDB: own data folder, socket and loopback port; the machine's own server is not touched.
# usage: scripts/mariadb.sh start|stop
set -e
ROOT="$(cd "$(dirname "$0")/.." && pwd)"
DIR="$ROOT/.local/mariadb"
PORT="${SELVEZA_DB_PORT:-3317}"
SOCK="$DIR/mysqld.sock"
case "$1" in
  start)
    # A project-local server already answering on the port (another checkout's) is used as it is.
    mariadb-admin --no-defaults -h127.0.0.1 -P"$PORT" -uselveza -pselveza ping > /dev/null 2>&1 && exit 0
    mkdir -p "$DIR"
    if [ ! -d "$DIR/data/mysql" ]; then
      mariadb-install-db --no-defaults --user=root --datadir="$DIR/data" --auth-root-authentication-method=normal > "$DIR/install.log" 2>&1
    fi
    if ! mariadb-admin --no-defaults -uroot --socket="$SOCK" ping > /dev/null 2>&1; then
      mariadbd --no-defaults --user=root --datadir="$DIR/data" --socket="$SOCK" --port="$PORT" \
        --bind-address=127.0.0.1 --lower_case_table_names=1 --pid-file="$DIR/mysqld.pid" \
        --log-error="$DIR/error.log" --character-set-server=utf8mb4 --sql-mode=NO_ENGINE_SUBSTITUTION > /dev/null 2>&1 &
      for i in $(seq 1 60); do
        mariadb-admin --no-defaults -uroot --socket="$SOCK" ping > /dev/null 2>&1 && break
        sleep 0.5
      done
    fi
    mariadb --no-defaults -uroot --socket="$SOCK" <<SQL
CREATE DATABASE IF NOT EXISTS selveza_base DEFAULT CHARACTER SET utf8mb4;
CREATE DATABASE IF NOT EXISTS selveza_vis DEFAULT CHARACTER SET utf8mb4;
CREATE USER IF NOT EXISTS 'selveza'@'127.0.0.1' IDENTIFIED BY 'selveza';
GRANT ALL ON *.* TO 'selveza'@'127.0.0.1';
SQL
    mariadb --no-defaults -uroot --socket="$SOCK" selveza_vis < "$ROOT/sql/vis.sql"
    mariadb --no-defaults -uroot --socket="$SOCK" selveza_base < "$ROOT/sql/base.sql"
    ;;
  stop)
    [ -f "$DIR/mysqld.pid" ] && kill "$(cat "$DIR/mysqld.pid")" 2>/dev/null || true
    ;;
esac

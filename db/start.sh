#!/usr/bin/env bash
# Starts the project's own MariaDB on 127.0.0.1:3307, with its data in .mariadb/ (git-ignored), then
# creates the database user and loads db/dorvator.sql, which drops and creates DORVATOR. Installs
# MariaDB and fonts-dejavu-core (the PDFs' font) with apt-get when they are missing. Safe to run twice.
set -euo pipefail
cd "$(dirname "$0")/.."
data="$PWD/.mariadb"
sock="$data/mariadb.sock"
me=$(id -un)

missing=()
command -v mariadbd >/dev/null || missing+=(mariadb-server mariadb-client)
[ -f /usr/share/fonts/truetype/dejavu/DejaVuSans.ttf ] || missing+=(fonts-dejavu-core)
if [ ${#missing[@]} -gt 0 ]; then
    sudo=""; [ "$(id -u)" = 0 ] || sudo=sudo
    $sudo apt-get update -qq
    DEBIAN_FRONTEND=noninteractive $sudo apt-get install -y -qq "${missing[@]}" >/dev/null
fi

if [ ! -d "$data/mysql" ]; then
    mkdir -p "$data"
    mariadb-install-db --no-defaults --datadir="$data" --user="$me" --auth-root-authentication-method=socket >/dev/null
fi

if ! mariadb-admin --socket="$sock" -u "$me" ping >/dev/null 2>&1; then
    setsid mariadbd --no-defaults --datadir="$data" --socket="$sock" --pid-file="$data/mariadb.pid" \
        --log-error="$data/error.log" --bind-address=127.0.0.1 --port=3307 --skip-name-resolve \
        --user="$me" </dev/null >/dev/null 2>&1 &
    for _ in $(seq 60); do
        mariadb-admin --socket="$sock" -u "$me" ping >/dev/null 2>&1 && break
        sleep 0.5
    done
fi

mariadb --socket="$sock" -u "$me" < db/dorvator.sql
mariadb --socket="$sock" -u "$me" <<'SQL'
CREATE USER IF NOT EXISTS 'welsavan'@'127.0.0.1' IDENTIFIED BY 'welsavan';
GRANT ALL ON DORVATOR.* TO 'welsavan'@'127.0.0.1';
SQL
echo "MariaDB is up on 127.0.0.1:3307 with database DORVATOR"

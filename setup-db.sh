#!/usr/bin/env bash
# Installs Debian's mariadb-server where it is missing, starts it with lower_case_table_names=1,
# creates the database and user that src/appsettings.json names and loads src/Data/schema.sql.
# Safe to run again.
set -euo pipefail
cd "$(dirname "$0")"
if ! command -v mariadbd >/dev/null; then
    apt-get update
    DEBIAN_FRONTEND=noninteractive apt-get install -y mariadb-server
fi
conf=/etc/mysql/mariadb.conf.d/60-snaps_bk.cnf
if [ ! -f $conf ]; then
    printf '[mysqld]\nlower_case_table_names=1\n' > $conf
    service mariadb stop || true
fi
mariadb-admin ping >/dev/null 2>&1 || service mariadb start
mariadb <<'SQL'
CREATE DATABASE IF NOT EXISTS snaps_bk CHARACTER SET utf8mb4;
CREATE USER IF NOT EXISTS 'snaps_bk'@'localhost' IDENTIFIED BY 'snaps_bk';
GRANT ALL ON snaps_bk.* TO 'snaps_bk'@'localhost';
SQL
mariadb snaps_bk < src/Data/schema.sql

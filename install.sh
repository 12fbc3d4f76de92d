#!/usr/bin/env bash
# Installs what the build, the programs and the tests need, registers the MariaDB ODBC driver
# under the name the code uses and starts MariaDB on 127.0.0.1. Run as root; safe to run again.
set -e
cd "$(dirname "$0")"
export DEBIAN_FRONTEND=noninteractive
PKGS="mono-complete libgdiplus mariadb-server mariadb-client unixodbc odbc-mariadb xvfb vsftpd gcc libreoffice-writer-nogui libreoffice-calc-nogui libreoffice-impress-nogui"
if ! dpkg -s $PKGS >/dev/null 2>&1; then
  apt-get update -qq
  apt-get install -y -qq $PKGS >/dev/null
fi

# ODBC: the driver under the name the code's connection strings use
DRV=$(find /usr/lib -name 'libmaodbc.so' | head -1)
if ! odbcinst -q -d -n "RENRATO-MySQL Unicode" >/dev/null 2>&1; then
  printf '[RENRATO-MySQL Unicode]\nDescription=MariaDB Connector/ODBC\nDriver=%s\n' "$DRV" > /tmp/renrato-odbc.ini
  odbcinst -i -d -f /tmp/renrato-odbc.ini >/dev/null
fi

# MariaDB on 127.0.0.1
if ! mysqladmin --protocol=socket ping >/dev/null 2>&1; then
  mkdir -p /run/mysqld && chown mysql:mysql /run/mysqld
  (mysqld_safe --bind-address=127.0.0.1 >/dev/null 2>&1 &)
  for i in $(seq 1 60); do mysqladmin --protocol=socket ping >/dev/null 2>&1 && break; sleep 1; done
fi
mysql --protocol=socket -e "CREATE USER IF NOT EXISTS 'renrato'@'127.0.0.1' IDENTIFIED BY 'renrato'; GRANT ALL ON *.* TO 'renrato'@'127.0.0.1' WITH GRANT OPTION; FLUSH PRIVILEGES;"

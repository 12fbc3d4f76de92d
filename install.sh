#!/usr/bin/env bash
# Installs what the build, the programs and the tests need, registers the MariaDB ODBC driver
# under the name the code uses and starts MariaDB on 127.0.0.1. Run as root; safe to run again.
set -e
cd "$(dirname "$0")"
export DEBIAN_FRONTEND=noninteractive
PKGS="mono-complete libgdiplus mariadb-server mariadb-client unixodbc odbc-mariadb xvfb vsftpd gcc python3 libreoffice-writer-nogui libreoffice-calc-nogui libreoffice-impress-nogui"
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

# the workflow database that the MySQL data provider (wkfmysql) works on
mysql --protocol=socket -e "CREATE DATABASE IF NOT EXISTS renrato_wkf"
mysql --protocol=socket renrato_wkf < schema/workflow-mysql.sql

# the DMS master and data databases (renvevex) and the DMS settings folder config/
# (multi-user.gdx: the master DB's location, written as CLocationDXSReader reads it).
DMS_DB_HOST=${DMS_DB_HOST:-127.0.0.1}
DMS_DB_PORT=${DMS_DB_PORT:-3306}
DMS_DB_USER=${DMS_DB_USER:-renrato}
DMS_DB_PASSWORD=${DMS_DB_PASSWORD:-renrato}
for DMSDB in renrato_dms_master renrato_dms_data; do
  mysql --protocol=socket -e "CREATE DATABASE IF NOT EXISTS $DMSDB CHARACTER SET utf8mb4"
  mysql --protocol=socket $DMSDB < schema/dms-tables-mysql.sql
  mysql --protocol=socket $DMSDB < schema/seed-common-mysql.sql
done
mysql --protocol=socket renrato_dms_master < schema/dms-master-mysql.sql
mysql --protocol=socket renrato_dms_data < schema/dms-data-mysql.sql
# The encodings of location files and stored DB passwords (basRegEncrypt.EncryptLocationDQS,
# modEncryptDecryptDocument.EncryptDocumentPassword: Base64 of the UTF-8 of modSecurity.EncryptDecrypt's
# output) take their key pairs from those two source files.
DMS_ENC=$(python3 - "$DMS_DB_HOST" "$DMS_DB_PORT" "$DMS_DB_USER" "$DMS_DB_PASSWORD" <<'PYEOF'
import base64, re, sys
def const(f, n):
    return re.search(n + r'\s*=\s*"([^"]*)"', open('renvevex/src/' + f, encoding='utf-8').read()).group(1)
def encrypt_decrypt(s, k1, k2):
    a1 = [ord(c) for c in k1] + [0]
    a2 = [ord(c) for c in k2] + [0]
    i1 = i2 = 1
    r = []
    for ch in s:
        r.append(chr(ord(ch) ^ a1[i1] ^ a2[i2]))
        if i1 == len(k1): i1 = 0
        if i2 == len(k2): i2 = 0
        i1 += 1
        i2 += 1
    return ''.join(r)
def b64(s, k1, k2):
    return base64.b64encode(encrypt_decrypt(s, k1, k2).encode('utf-8')).decode('ascii')
host, port, user, pwd = sys.argv[1:5]
dbpwd = b64(pwd, const('modEncryptDecryptDocument.cs', 'PWD_KEY'), const('modEncryptDecryptDocument.cs', 'PWD_IV')) if pwd else ''
lines = ['dbtype=2', 'dbusername=' + user, 'dbpassword=' + dbpwd, 'protocol=0', 'port=' + port, 'dblocation=' + host,
         'dbname=renrato_dms_master', 'auth_mode=0', 'dbversion=4017', 'dbattributes=0', 'isassociated=0']
with open('config/multi-user.gdx', 'w', encoding='ascii') as f:
    f.write(b64('\n'.join(lines), const('basRegEncrypt.cs', 'DQS_KEY'), const('basRegEncrypt.cs', 'DQS_IV')))
print(dbpwd)
PYEOF
)
mysql --protocol=socket renrato_dms_master -e "UPDATE tblDBList SET DBLocation='$DMS_DB_HOST', DBServerPort='$DMS_DB_PORT', DBUserName='$DMS_DB_USER', DBPassword='$DMS_ENC' WHERE DBListID=1"

# The workflow designer's activity catalogue (wkfxml/at.xml) where its CATConnector opens it:
# CommonProgramFiles\RENRATO\Common\at.xml; under Mono CommonProgramFiles is empty, so the path is
# \RENRATO\Common\at.xml, i.e. /RENRATO/Common/at.xml with MONO_IOMAP=all. A catalogue already there is kept.
if [ ! -f /RENRATO/Common/at.xml ]; then
  install -D -m 666 wkfxml/at.xml /RENRATO/Common/at.xml
fi

# The FTP file store (renvevex CFTPAdaptor): vsftpd on 127.0.0.1 with a local user whose home is the write
# area and its FTP root "/" (passive ports 30000-30100), own config file so the system's vsftpd.conf stays as it is.
DMS_FTP_PORT=${DMS_FTP_PORT:-2121}
id dmsftp >/dev/null 2>&1 || useradd -m -d /srv/dmsftp -s /bin/bash dmsftp
echo 'dmsftp:dmsftp' | chpasswd
mkdir -p /var/run/vsftpd/empty
cat > /etc/vsftpd-renrato.conf <<VSEOF
listen=YES
listen_ipv6=NO
listen_address=127.0.0.1
listen_port=$DMS_FTP_PORT
anonymous_enable=NO
local_enable=YES
write_enable=YES
local_umask=022
chroot_local_user=YES
allow_writeable_chroot=YES
pasv_enable=YES
pasv_min_port=30000
pasv_max_port=30100
pasv_address=127.0.0.1
seccomp_sandbox=NO
secure_chroot_dir=/var/run/vsftpd/empty
pam_service_name=vsftpd
background=YES
VSEOF
if ! (exec 3<>/dev/tcp/127.0.0.1/$DMS_FTP_PORT) 2>/dev/null; then
  vsftpd /etc/vsftpd-renrato.conf
  for i in $(seq 1 20); do (exec 3<>/dev/tcp/127.0.0.1/$DMS_FTP_PORT) 2>/dev/null && break; sleep 0.5; done
fi

# The S3 file store (renvevex CAWSS3Adaptor): moto's server on 127.0.0.1; the store's "serviceurl" setting
# (PropertyBagXML) points it there. moto comes with the machine image (pip); it is not on Debian.
DMS_S3_PORT=${DMS_S3_PORT:-5000}
if ! command -v moto_server >/dev/null 2>&1 && ! python3 -c "import moto.server" >/dev/null 2>&1; then
  python3 -m pip install -q 'moto[server]' || echo "install.sh: moto is not on this machine and could not be installed; the S3 store tests will fail" >&2
fi
if ! (exec 3<>/dev/tcp/127.0.0.1/$DMS_S3_PORT) 2>/dev/null; then
  if command -v moto_server >/dev/null 2>&1; then
    (nohup moto_server -H 127.0.0.1 -p $DMS_S3_PORT >/tmp/moto-server.log 2>&1 &)
  else
    (nohup python3 -m moto.server -H 127.0.0.1 -p $DMS_S3_PORT >/tmp/moto-server.log 2>&1 &)
  fi
  for i in $(seq 1 40); do (exec 3<>/dev/tcp/127.0.0.1/$DMS_S3_PORT) 2>/dev/null && break; sleep 0.5; done
fi

#!/bin/bash
# Sets up and starts the site on http://127.0.0.1:8080: installs what is missing, starts MariaDB,
# loads db/schema.sql, builds into bin/ and serves the repository root through fastcgi-mono-server4
# behind nginx. "./run.sh test" then runs the tests against it; "./run.sh serve" keeps serving.
set -e
cd "$(dirname "$0")"
root=$PWD
dpkg -s mono-complete mono-fastcgi-server4 nginx-light mariadb-server >/dev/null 2>&1 || {
    apt-get update && DEBIAN_FRONTEND=noninteractive apt-get install -y mono-complete mono-fastcgi-server4 nginx-light mariadb-server
}
mysqladmin ping >/dev/null 2>&1 || service mariadb start
mariadb < db/schema.sql
dotnet build TrlPlanReport.csproj

server="fastcgi-mono-server4|nginx -c /tmp/trlplan-nginx.conf"
pkill -f "$server" || true
while pgrep -f "$server" >/dev/null; do sleep 1; done
cat > /tmp/trlplan-nginx.conf <<CONF
pid /tmp/trlplan-nginx.pid;
error_log /tmp/trlplan-nginx-error.log;
events {}
http {
    access_log off;
    server {
        listen 127.0.0.1:8080;
        root $root;
        location / {
            include /etc/nginx/fastcgi_params;
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_param PATH_INFO "";
            fastcgi_pass 127.0.0.1:9000;
        }
    }
}
CONF
nohup fastcgi-mono-server4 /applications=/:"$root" /socket=tcp:127.0.0.1:9000 > /tmp/trlplan-mono.log 2>&1 &
nginx -c /tmp/trlplan-nginx.conf
timeout 120 sh -c 'until curl -sf -o /dev/null http://127.0.0.1:8080/src/FrmTrlPlanReport01/Default.aspx; do sleep 1; done'

if [ "$1" = test ]; then
    dotnet test tests/Tests.csproj
else
    for menu in TRL0101 TRL0102; do
        echo "http://127.0.0.1:8080/stubs/Login.aspx?UserNo=1&ReturnUrl=/src/FrmTrlPlanReport01/Default.aspx%3FMenuID%3D$menu"
    done
    wait
fi

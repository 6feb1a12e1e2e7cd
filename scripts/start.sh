#!/usr/bin/env bash
# Starts Misaro Grocery: installs what is missing, builds, starts MariaDB on 127.0.0.1:3307,
# loads src/App_Data/Misaro.sql, then fastcgi-mono-server4 and nginx on http://127.0.0.1:8080/.
set -euo pipefail
root=$(cd "$(dirname "$0")/.." && pwd)
data="$root/.data"
export DEBIAN_FRONTEND=noninteractive

need=()
command -v mono >/dev/null || need+=(mono-complete)
command -v fastcgi-mono-server4 >/dev/null || need+=(mono-fastcgi-server4)
command -v nginx >/dev/null || need+=(nginx-light)
command -v mariadbd >/dev/null || need+=(mariadb-server)
command -v curl >/dev/null || need+=(curl)
command -v pkill >/dev/null || need+=(procps)
if [ ${#need[@]} -gt 0 ]; then
  apt-get update -qq
  apt-get install -y -qq "${need[@]}" >/dev/null
fi

dotnet build "$root/src/CyveDex.csproj" -nologo -v q

mkdir -p "$data"
(cd "$root/src" && mkdir -p BannerImage DiscountBanner BestDealBannerImage ProductImages CompleteImage AllDocs UserProfileImages)
if [ ! -d "$data/mysql/mysql" ]; then
  mysql_install_db --user=root --datadir="$data/mysql" --auth-root-authentication-method=socket >/dev/null
fi
if ! mariadb-admin --socket="$data/mysqld.sock" ping >/dev/null 2>&1; then
  mariadbd --user=root --datadir="$data/mysql" --socket="$data/mysqld.sock" --pid-file="$data/mysqld.pid" \
    --port=3307 --bind-address=127.0.0.1 --skip-name-resolve --log-error="$data/mysqld.log" &
  for i in $(seq 60); do mariadb-admin --socket="$data/mysqld.sock" ping >/dev/null 2>&1 && break; sleep 1; done
fi
mariadb --socket="$data/mysqld.sock" -e "CREATE DATABASE IF NOT EXISTS misaro; CREATE USER IF NOT EXISTS 'misaro'@'127.0.0.1' IDENTIFIED BY 'misaro'; GRANT ALL ON misaro.* TO 'misaro'@'127.0.0.1';"
mariadb --socket="$data/mysqld.sock" misaro < "$root/src/App_Data/Misaro.sql"

pkill -f "fastcgi-mono-server4.exe.*tcp:127.0.0.1:9000" || true
[ -f "$data/nginx.pid" ] && kill "$(cat "$data/nginx.pid")" 2>/dev/null || true
sleep 1
nohup fastcgi-mono-server4 /applications=/:"$root/src" /socket=tcp:127.0.0.1:9000 > "$data/fastcgi.log" 2>&1 &
sed "s#@ROOT@#$root#g; s#@DATA@#$data#g" "$root/scripts/nginx.conf" > "$data/nginx.conf"
nginx -c "$data/nginx.conf"
for i in $(seq 120); do
  code=$(curl -s -o /dev/null -w '%{http_code}' http://127.0.0.1:8080/ || true)
  [ "$code" = 200 ] && break
  sleep 1
done
echo "Misaro Grocery: http://127.0.0.1:8080/ (HTTP $code)"

#!/bin/bash
# Builds everything and runs all tests (under Xvfb, with the stand-ins of stubs/ running on this machine).
set -euo pipefail
cd "$(dirname "$0")"
dotnet build Galnevex.slnx -v q -nologo
freeport() { python3 -c 'import socket; s = socket.socket(); s.bind(("127.0.0.1", 0)); print(s.getsockname()[1])'; }
# stand-ins for the outside services (stubs/services.py) on free ports, so that one started by hand may keep 8765 and 2525;
# the tests read the ports from GALNEVEX_HTTP and GALNEVEX_SMTP; stopped on exit
export GALNEVEX_MAIL=$(mktemp -d) GALNEVEX_HTTP=$(freeport) GALNEVEX_SMTP=$(freeport)
python3 stubs/services.py "$GALNEVEX_MAIL" --http $GALNEVEX_HTTP --smtp $GALNEVEX_SMTP >/dev/null 2>&1 &
stubs=$!
# MariaDB for MySqlTests (mariadb-server): a server of its own in a temporary folder on a free port, with a database and
# a user with a password made at its start; GALNEVEX_MYSQL is its connection string; GALNEVEX_MYSQL_EMPTY names a second
# database, left empty for StartTests to start a program on; stopped on exit
mysql=$(mktemp -d)
port=$(freeport)
printf "CREATE DATABASE galnevex;\nCREATE DATABASE galnevex_empty;\nCREATE USER galnevex IDENTIFIED BY 'galnevex';\nGRANT ALL ON galnevex.* TO galnevex;\nGRANT ALL ON galnevex_empty.* TO galnevex;\n" >"$mysql/init.sql"
mariadb-install-db --no-defaults --user=root --datadir="$mysql/data" --skip-test-db >/dev/null 2>&1
mariadbd --no-defaults --user=root --datadir="$mysql/data" --socket="$mysql/sock" --port=$port --bind-address=127.0.0.1 --character-set-server=utf8mb4 --init-file="$mysql/init.sql" >"$mysql/log" 2>&1 &
mariadb=$!
trap 'kill $stubs $mariadb; wait $mariadb; rm -rf "$GALNEVEX_MAIL" "$mysql"' EXIT
until (: </dev/tcp/localhost/$GALNEVEX_HTTP) 2>/dev/null && (: </dev/tcp/localhost/$GALNEVEX_SMTP) 2>/dev/null; do kill -0 $stubs; sleep 0.2; done
until (: </dev/tcp/127.0.0.1/$port) 2>/dev/null; do kill -0 $mariadb; sleep 0.2; done
export GALNEVEX_MYSQL="Server=127.0.0.1;Port=$port;Database=galnevex;Uid=galnevex;Pwd=galnevex"
export GALNEVEX_MYSQL_EMPTY="Server=127.0.0.1;Port=$port;Database=galnevex_empty;Uid=galnevex;Pwd=galnevex"
runner="${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
out=$(mktemp)
set +e
xvfb-run -a mono "$runner" tests/Galnevex.Tests/bin/Debug/net48/Galnevex.Tests.dll -parallel none 2>&1 | tee "$out"
rc=${PIPESTATUS[0]}
set -e
summary=$(grep -E "Total: [0-9]+" "$out" | tail -1 || true)
total=$(sed -E 's/.*Total: ([0-9]+).*/\1/' <<<"$summary"); failed=$(sed -E 's/.*Failed: ([0-9]+).*/\1/' <<<"$summary")
errors=$(sed -E 's/.*Errors: ([0-9]+).*/\1/' <<<"$summary"); skipped=$(sed -E 's/.*Skipped: ([0-9]+).*/\1/' <<<"$summary")
rm -f "$out"
if [ -n "$summary" ]; then echo "$((total - failed - skipped)) passed, $((failed + errors)) failed, $skipped skipped"; fi
exit $rc

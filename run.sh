#!/usr/bin/env bash
# ./run.sh test   installs what is missing, builds, and runs every test under Xvfb
# ./run.sh start  starts the program, under the current display or, where there is none, Xvfb
# Both first bring up PostgreSQL (with the torberex database) and the SQL Server stand-in.
set -euo pipefail
cd "$(dirname "$0")"
root() { if [ "$(id -u)" = 0 ]; then "$@"; else sudo "$@"; fi; }
aspg() { if [ "$(id -u)" = 0 ]; then runuser -u postgres -- "$@"; else sudo -u postgres "$@"; fi; }

need=()
command -v mono >/dev/null || need+=(mono-complete)
command -v xvfb-run >/dev/null || need+=(xvfb xauth)
command -v pg_ctlcluster >/dev/null || need+=(postgresql)
[ -d /usr/share/fonts/truetype/wqy ] || need+=(fonts-wqy-zenhei)
if [ ${#need[@]} -gt 0 ]; then
	root apt-get update
	root env DEBIAN_FRONTEND=noninteractive apt-get install -y "${need[@]}"
fi

# PostgreSQL, with the database and its schema where missing. A socket lock that a
# postmaster no longer running left behind (as in a machine image) would stop the start.
aspg psql -qAtc 'select 1' >/dev/null 2>&1 || root rm -f /var/run/postgresql/.s.PGSQL.*.lock
root service postgresql start
until aspg psql -qAtc 'select 1' >/dev/null 2>&1; do sleep 1; done
aspg psql -qAtc "select 1 from pg_roles where rolname='torberex'" | grep -q 1 ||
	aspg psql -qc "create role torberex login password 'torberex'"
aspg psql -qAtc "select 1 from pg_database where datname='torberex'" | grep -q 1 ||
	aspg psql -qc "create database torberex owner torberex"
export PGPASSWORD=torberex
psql -h localhost -U torberex -d torberex -qAtc "select to_regclass('product')" | grep -q product ||
	psql -h localhost -U torberex -d torberex -q -v ON_ERROR_STOP=1 -f db/schema.sql

dotnet build stubs/TdsServer/TdsServer.csproj -c Release -v q -nologo
# The test project builds the program with it.
if [ "${1:-}" = test ]; then dotnet build tests/Torberex.Tests.csproj -c Release -v q -nologo; else dotnet build src/Torberex.csproj -c Release -v q -nologo; fi

# The SQL Server stand-in, on the port that App.config names.
if ! (echo >/dev/tcp/127.0.0.1/1433) 2>/dev/null; then
	nohup dotnet stubs/TdsServer/bin/Release/net10.0/TdsServer.dll 1433 >/tmp/tdsserver.log 2>&1 &
	until (echo >/dev/tcp/127.0.0.1/1433) 2>/dev/null; do sleep 1; done
fi

case "${1:-}" in
test)
	export LC_ALL=C.UTF-8
	xunit=$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe
	timeout 1200 xvfb-run -a -s "-screen 0 1280x800x24" mono "$xunit" tests/bin/Release/net48/Torberex.Tests.dll -parallel none ;;
start)
	if [ -n "${DISPLAY:-}" ]; then
		mono src/bin/Release/net48/torberex.exe
	else
		xvfb-run -a -s "-screen 0 1280x800x24" mono src/bin/Release/net48/torberex.exe
	fi ;;
*)
	echo "usage: ./run.sh test|start" >&2
	exit 2 ;;
esac

#!/bin/bash
# Builds everything and runs the xunit tests under Mono (Xvfb for the windows); prints "N passed, N failed".
set -e
cd "$(dirname "$0")/.."
if ! command -v mono >/dev/null || ! command -v Xvfb >/dev/null || [ ! -f /usr/lib/mono/4.5/Mono.Data.Sqlite.dll ]; then
  apt-get update -qq && DEBIAN_FRONTEND=noninteractive apt-get install -y -qq mono-complete xvfb >/dev/null
fi
if ! dotnet build PELDEBEX.sln -c Debug -v q -nologo > tests/build.log 2>&1; then grep -E " error " tests/build.log | sort -u | head -40; echo "0 passed, 1 failed (build)"; exit 1; fi
export MONO_IOMAP=all DISPLAY=:99
if ! xdpyinfo -display :99 >/dev/null 2>&1; then (Xvfb :99 -screen 0 1280x1024x24 >/dev/null 2>&1 &); sleep 1; fi
# the SQL Server stand-in, on a new database made from the schema (port as tests/App.config names it)
db=$(mktemp -d)/peldebex.db
mono stubs/SqlServer/bin/Debug/net48/SqlServerStandIn.exe 14330 "$db" PELDEBEX/ServerCluster/Database/Schema.sql > tests/sqlserver.log 2>&1 &
sqlpid=$!
# a second one for the other server of the offline sync test (connection string Offline)
mono stubs/SqlServer/bin/Debug/net48/SqlServerStandIn.exe 14332 "$(dirname "$db")/offline.db" PELDEBEX/ServerCluster/Database/Schema.sql > tests/sqlserver-offline.log 2>&1 &
sqlpid2=$!
trap 'kill $sqlpid $sqlpid2 2>/dev/null || true' EXIT
for i in $(seq 1 50); do grep -q listening tests/sqlserver.log && grep -q listening tests/sqlserver-offline.log && break; sleep 0.2; done
out=tests/bin/Debug/net48
runner=$(ls ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe)
set +e
mono "$runner" "$out/PELDEBEX.Tests.dll" -noshadow -parallel none > tests/last-run.txt 2>&1
rc=$?
set -e
tail -30 tests/last-run.txt
summary=$(grep -E "Total: [0-9]+" tests/last-run.txt | tail -1)
passed=$(( $(echo "$summary" | sed -E 's/.*Total: ([0-9]+).*/\1/') - $(echo "$summary" | sed -E 's/.*Failed: ([0-9]+).*/\1/') - $(echo "$summary" | sed -E 's/.*Skipped: ([0-9]+).*/\1/') ))
failed=$(echo "$summary" | sed -E 's/.*Failed: ([0-9]+).*/\1/')
echo "$passed passed, $failed failed"
[ -n "$summary" ] && [ "$failed" = "0" ] && [ $rc -eq 0 ]

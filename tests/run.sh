#!/bin/bash
# Builds everything and runs the xunit tests under Mono (Xvfb for the windows); prints "N passed, N failed".
set -e
cd "$(dirname "$0")/.."
if ! command -v mono >/dev/null || ! command -v Xvfb >/dev/null || [ ! -f /usr/lib/mono/4.5/Mono.Data.Sqlite.dll ]; then
  apt-get update -qq && DEBIAN_FRONTEND=noninteractive apt-get install -y -qq mono-complete xvfb >/dev/null
fi
# the client's settings that tests save go into the tests' configuration file: each run starts from App.config
rm -f tests/bin/Debug/net48/PELDEBEX.Tests.dll.config
if ! dotnet build PELDEBEX.sln -c Debug -v q -nologo > tests/build.log 2>&1; then grep -E " error " tests/build.log | sort -u | head -40; echo "0 passed, 1 failed (build)"; exit 1; fi
export MONO_IOMAP=all DISPLAY=:99
# the tests' application data (Mono reads XDG_CONFIG_HOME): a folder of their own, nothing of the user's
export XDG_CONFIG_HOME=$(mktemp -d)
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
grep -q listening tests/sqlserver.log && grep -q listening tests/sqlserver-offline.log || { cat tests/sqlserver*.log; echo "0 passed, 1 failed (database)"; exit 1; }
out=tests/bin/Debug/net48
runner=$(ls ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe)
set +e
mono "$runner" "$out/PELDEBEX.Tests.dll" -noshadow -parallel none -teamcity "$@" > tests/last-run.txt 2>&1 &
runpid=$!
# Mono's WinForms may hang the runner while it unloads the test domain after the last test: once the
# assembly's suite has finished, the runner gets 30 s to exit by itself; a test that never ends stops
# the run when the loop's time is over
for i in $(seq 1 1800); do
  kill -0 $runpid 2>/dev/null || break
  if grep -q "##teamcity\[testSuiteFinished.*PELDEBEX.Tests.dll" tests/last-run.txt; then
    for j in $(seq 1 30); do kill -0 $runpid 2>/dev/null || break; sleep 1; done
    kill -9 $runpid 2>/dev/null
    break
  fi
  sleep 1
done
kill -9 $runpid 2>/dev/null
wait $runpid
rc=$?
set -e
grep -E "testFailed|\[FAIL\]" tests/last-run.txt | sed -E "s/.*name='([^']*)'.*/\1 [FAIL]/" | head -40 || true
# a test started and never finished
comm -23 <(grep "##teamcity\[testStarted" tests/last-run.txt | sed -E "s/.*name='([^']*)'.*/\1/" | sort) \
  <(grep "##teamcity\[testFinished" tests/last-run.txt | sed -E "s/.*name='([^']*)'.*/\1/" | sort) | sed "s/$/ [NOT FINISHED]/"
# counted from the runner's per-test (TeamCity) messages: Mono's WinForms may crash the runner while it
# unloads the test domain after the last test, before it prints its summary
started=$(grep -c "##teamcity\[testStarted" tests/last-run.txt || true)
finished=$(grep -c "##teamcity\[testFinished" tests/last-run.txt || true)
failed=$(grep -c "##teamcity\[testFailed" tests/last-run.txt || true)
failed=$(( failed + started - finished ))
echo "$(( started - failed )) passed, $failed failed"
[ "$started" -gt 0 ] && [ "$failed" -eq 0 ] && { [ $rc -eq 0 ] || grep -q "##teamcity\[testSuiteFinished.*PELDEBEX.Tests.dll" tests/last-run.txt; }

#!/usr/bin/env bash
# Installs what is needed, builds everything and runs all tests: the unit tests under Mono, then
# the browser tests against the demo site, which is started for them and stopped after.
# Ends with a line "N passed, N failed".
set -u
cd "$(dirname "$0")"
bash install.sh || exit 1
dotnet build PrivoTra.slnx -nologo -v q || exit 1

passed=0; failed=0
runner=$(ls ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe)
mono "$runner" tests/PrivoTra.Tests/bin/Debug/net48/PrivoTra.Tests.dll -noappdomain | tee .unit.log
summary=$(grep -E "Total: [0-9]+" .unit.log | tail -1)
if [ -n "$summary" ]; then
  total=$(sed -E 's/.*Total: ([0-9]+).*/\1/' <<<"$summary")
  ufailed=$(sed -E 's/.*Failed: ([0-9]+).*/\1/' <<<"$summary")
  uerrors=$(sed -E 's/.*Errors: ([0-9]+).*/\1/' <<<"$summary")
  uskipped=$(sed -E 's/.*Skipped: ([0-9]+).*/\1/' <<<"$summary")
  passed=$((total - ufailed - uskipped)); failed=$((ufailed + uerrors))
else
  failed=1
fi
rm -f .unit.log

if bash site.sh start; then
  node --test --test-concurrency=1 tests/browser/ 2>&1 | tee .browser.log
  bpassed=$(grep -E "^# pass [0-9]+" .browser.log | awk '{print $3}')
  bfailed=$(grep -E "^# fail [0-9]+" .browser.log | awk '{print $3}')
  passed=$((passed + ${bpassed:-0})); failed=$((failed + ${bfailed:-1}))
  rm -f .browser.log
else
  failed=$((failed + 1))
fi
bash site.sh stop

echo "$passed passed, $failed failed"
[ "$failed" -eq 0 ]

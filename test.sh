#!/bin/bash
# Builds everything and runs all tests (under Xvfb, with the stand-ins of stubs/ running on this machine).
set -euo pipefail
cd "$(dirname "$0")"
dotnet build Galnevex.slnx -v q -nologo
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

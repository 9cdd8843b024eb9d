#!/bin/bash
# Builds everything and runs all tests (under Xvfb, with the stand-ins of stubs/ running on this machine).
set -euo pipefail
cd "$(dirname "$0")"
dotnet build Galnevex.slnx -v q -nologo
# stand-ins for the outside services (stubs/services.py: HTTP on 8765, SMTP on 2525), stopped on exit
export GALNEVEX_MAIL=$(mktemp -d)
python3 stubs/services.py "$GALNEVEX_MAIL" >/dev/null 2>&1 &
stubs=$!
trap 'kill $stubs; rm -rf "$GALNEVEX_MAIL"' EXIT
until (: </dev/tcp/localhost/8765) 2>/dev/null && (: </dev/tcp/localhost/2525) 2>/dev/null; do kill -0 $stubs; sleep 0.2; done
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

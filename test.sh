#!/usr/bin/env bash
# Builds everything, then runs every test under Mono inside a network namespace that holds loopback alone
# (nothing a test sends can leave 127.0.0.0/8) and its own process namespace (no stand-in outlives the run).
# Ends on a plain "N passed, N failed" line.
set -eu
cd "$(dirname "$0")"
dotnet build Security.sln -nologo -v q -clp:ErrorsOnly
runner="${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
work="$(mktemp -d)"
trap 'rm -rf "$work"' EXIT
result="$work/results.xml"
set +e
TMPDIR="$work" unshare -rn --pid --fork --mount-proc sh -c 'ip link set lo up; xvfb-run -a mono "$0" tests/Security.Tests/bin/Debug/net48/Security.Tests.dll -noappdomain -parallel none -xml "$1"' "$runner" "$result"
rc=$?
set -e
[ -f "$result" ] || { echo "0 passed, 1 failed"; exit 1; }
passed=$(grep -o '<test [^>]*result="Pass"' "$result" | wc -l)
failed=$(grep -o '<test [^>]*result="Fail"' "$result" | wc -l)
echo "$passed passed, $failed failed"
[ "$rc" -eq 0 ] && [ "$failed" -eq 0 ]

#!/usr/bin/env bash
# Builds everything and runs the tests under Mono and Xvfb.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build example/Example.csproj -c Release -nologo -v q
dotnet build tests/Esedb.Mailbox.Tests.csproj -c Release -nologo -v q
out="$PWD/tests/bin/Release/net48"
runner="${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
# RunExternalTool starts esentutl.exe (the header-dump stand-in) by name, so its folder goes on PATH.
chmod +x "$out/esentutl.exe"
log="$(mktemp)"
set +e
PATH="$out:$PATH" MONO_IOMAP=all xvfb-run -a mono "$runner" "$out/Esedb.Mailbox.Tests.dll" -parallel none "$@" | tee "$log"
status=${PIPESTATUS[0]}
set -e
# The runner's summary as a plain closing line.
sed -nE 's/.*Total: ([0-9]+), Errors: ([0-9]+), Failed: ([0-9]+), Skipped: ([0-9]+).*/\1 \2 \3 \4/p' "$log" | tail -1 |
    while read -r total errors failed skipped; do echo "$((total - errors - failed - skipped)) passed, $((failed + errors)) failed, $skipped skipped"; done
exit "$status"

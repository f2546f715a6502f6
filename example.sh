#!/usr/bin/env bash
# Builds and starts the example window under Mono and Xvfb: bash example.sh DATABASE PAGESIZE KEY
set -euo pipefail
cd "$(dirname "$0")"
dotnet build example/Example.csproj -c Release -nologo -v q
out="$PWD/example/bin/Release/net48"
chmod +x "$out/esentutl.exe"
PATH="$out:$PATH" MONO_IOMAP=all exec xvfb-run -a mono "$out/Esedb.Mailbox.Example.exe" "$@"

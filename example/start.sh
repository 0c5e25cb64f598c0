#!/usr/bin/env bash
# Starts the server stand-in on loopback, then the host, which reads typed commands.
set -euo pipefail
cd "$(dirname "$0")/.."
export KENO_PORT="${KENO_PORT:-5080}"
export KENO_BASE_API="${KENO_BASE_API:-http://127.0.0.1:$KENO_PORT}"
dotnet build stubs/KenoServer -nologo -v q >/dev/null
dotnet build example/KenoHost -nologo -v q >/dev/null
dotnet stubs/KenoServer/bin/Debug/net10.0/KenoServer.dll >/dev/null &
server=$!
trap 'kill $server 2>/dev/null || true' EXIT
for _ in $(seq 100); do (echo >"/dev/tcp/127.0.0.1/$KENO_PORT") 2>/dev/null && break; sleep 0.1; done
dotnet example/KenoHost/bin/Debug/net10.0/KenoHost.dll

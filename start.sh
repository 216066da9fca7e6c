#!/usr/bin/env bash
# Starts the calculation server stand-in on loopback and the app on the host program; the app's
# process alone gets the server as its HTTP proxy.
set -euo pipefail
cd "$(dirname "$0")"
port=${BACKEND_PORT:-5077}
dotnet build stubs/Backend -nologo -v quiet >&2
dotnet build stubs/AndroidHost -nologo -v quiet >&2
dotnet stubs/Backend/bin/Debug/net10.0/Backend.dll --urls "http://127.0.0.1:$port" > backend.log 2>&1 &
backend=$!
trap 'kill $backend' EXIT
http_proxy="http://127.0.0.1:$port" dotnet stubs/AndroidHost/bin/Debug/net10.0/AndroidHost.dll

#!/usr/bin/env bash
# Builds, starts the traffic server stand-in on 127.0.0.1:$TRAFFIC_PORT (8080 unless set), runs
# the program on $DISPLAY with http_proxy pointing at the stand-in, and stops the stand-in when the
# program ends.
set -euo pipefail
here="$(cd "$(dirname "$0")" && pwd)"
port="${TRAFFIC_PORT:-8080}"
dotnet build "$here/Traffic.slnx" --nologo -v q
mono "$here/stubs/TrafficServer/bin/Debug/net48/TrafficServer.exe" "$port" &
server=$!
trap 'kill $server 2>/dev/null' EXIT
cd "$here/001_TrafficApplication/bin/Debug/net48"
http_proxy="http://127.0.0.1:$port/" FONTCONFIG_FILE="$here/fonts.conf" MONO_IOMAP=all mono TrafficApplication.exe

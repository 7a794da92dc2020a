#!/bin/bash
# Starts the program on the stand-ins: the backend replacement on 127.0.0.1:5080, then the phone
# (stubs/AndroidHost), whose screen is printed as text and which reads tap/type/back/wait/quit
# from standard input. The data folder is DALLENOR_HOME (default /tmp/dallenor-phone).
set -e
cd "$(dirname "$0")"
data=$(realpath -m "${DALLENOR_HOME:-/tmp/dallenor-phone}")
dotnet build Dallenor.sln -v q -nologo >/dev/null
dotnet stubs/Backend/bin/Debug/net10.0/Backend.dll --port 5080 --data "$data/backend" >/dev/null &
backend=$!
trap 'kill $backend' EXIT
dotnet stubs/AndroidHost/bin/Debug/net10.0/AndroidHost.dll --data "$data" --service http://127.0.0.1:5080/

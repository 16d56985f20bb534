#!/usr/bin/env bash
# Starts the stand-in API of stubs/ (http://127.0.0.1:5080) and the panel (http://localhost:5000)
# together; Ctrl+C stops both.
set -e
cd "$(dirname "$0")"
dotnet build CalsaLor.Admin.slnx
dotnet run --no-build --project stubs &
trap 'kill $!' EXIT
dotnet run --no-build --project src

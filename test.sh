#!/bin/bash
# Builds everything and runs all tests: first it starts the site and the SQL Server stand-in (start.sh) on a
# new, empty database, and it stops them when the tests are done.
set -e
cd "$(dirname "$0")"
export DATA_DIR=$(mktemp -d)
trap './start.sh --stop; rm -rf "$DATA_DIR"' EXIT
./start.sh --background
dotnet test tests/Tests.csproj -nologo --logger "console;verbosity=normal"

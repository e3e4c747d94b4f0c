#!/bin/bash
# Builds SelveZa.dll with its stand-ins and runs the tests against the project-local MariaDB.
set -e
cd "$(dirname "$0")/.."
bash scripts/mariadb.sh start
export MONO_IOMAP=all
dotnet test tests/SelveZa.Tests -nologo "$@"

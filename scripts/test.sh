#!/bin/bash
# On a clean checkout: installs what is missing, sets up the database, builds, starts the site and runs the tests.
set -euo pipefail
ROOT="$(cd "$(dirname "$0")/.." && pwd)"
# The tests start on a database made anew from the schema and its seed.
DB_FRESH=1 "$ROOT/scripts/start.sh"
SITE_URL="http://127.0.0.1:${PORT:-8080}/" dotnet test "$ROOT/tests/tests.csproj" -nologo

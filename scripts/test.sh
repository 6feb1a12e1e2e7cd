#!/usr/bin/env bash
# Builds, starts the site (scripts/start.sh), then runs the HTTP tests against it.
set -euo pipefail
root=$(cd "$(dirname "$0")/.." && pwd)
"$root/scripts/start.sh"
dotnet test "$root/tests/CyveDex.Tests/CyveDex.Tests.csproj" -nologo

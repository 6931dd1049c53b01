#!/usr/bin/env bash
# Installs what the tests need (Mono, for the net48 tests), builds everything and runs the tests.
set -euo pipefail
cd "$(dirname "$0")"

if ! command -v mono >/dev/null; then
  apt-get update -qq
  DEBIAN_FRONTEND=noninteractive apt-get install -y -qq mono-complete >/dev/null
fi

dotnet build Peltano.Cloud.Outlook.sln
dotnet test Peltano.Cloud.Outlook.sln --no-build

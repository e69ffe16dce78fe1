#!/usr/bin/env bash
# Builds the add-in and the example host, then starts the host under Mono and Xvfb; type commands (see README) or pipe them in.
set -euo pipefail
cd "$(dirname "$0")/.."
dotnet build examples/Host/Host.csproj -c Release -nologo -v q >&2
export MONO_IOMAP=all
exec xvfb-run -a mono examples/Host/bin/Release/net48/OutlookHost.exe "$@"

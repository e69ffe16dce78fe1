#!/usr/bin/env bash
# Builds the add-in, the stand-ins, the example host and the tests, then runs the tests under Mono (MONO_IOMAP=all) and Xvfb.
set -euo pipefail
cd "$(dirname "$0")/.."
dotnet build tests/Telbeno.Zalsatia.Outlook.Tests/Telbeno.Zalsatia.Outlook.Tests.csproj -c Release -nologo -v q
runner="${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
export MONO_IOMAP=all
xvfb-run -a mono "$runner" tests/Telbeno.Zalsatia.Outlook.Tests/bin/Release/net48/Telbeno.Zalsatia.Outlook.Tests.dll -parallel none -noshadow "$@"

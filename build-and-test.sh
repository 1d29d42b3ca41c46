#!/usr/bin/env bash
# Builds the solution and runs the xunit tests under Mono (windows under Xvfb).
set -eo pipefail
cd "$(dirname "$0")"
dotnet build BuzonTributario.slnx -c Release -nologo -v q
export MONO_IOMAP=all
xvfb-run -a mono "$HOME/.nuget/packages/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe" tests/bin/Release/BuzonTributario.Tests.dll -parallel none

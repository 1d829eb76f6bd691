#!/bin/bash
# Builds everything (the stand-ins, the project, the Player, the shop-server replacement, the tests) and runs the tests under mono.
set -e
cd "$(dirname "$0")"
dotnet build tests/Tests.csproj -nologo -v q
mono ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe tests/bin/Debug/net48/Tests.dll -parallel none

#!/usr/bin/env bash
# Builds the program and its tests, then runs the tests under Mono with a registry of their own
# (MONO_REGISTRY_PATH for HKLM and HKCR, HOME for HKCU) and no display, so that a dialog fails a test.
set -euo pipefail
cd "$(dirname "$0")/.."
dotnet build tests/ExtensionsInfo.Tests.csproj -c Release
runner="${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
work=$(mktemp -d)
trap 'rm -rf "$work"' EXIT
unset DISPLAY
HOME="$work/home" MONO_REGISTRY_PATH="$work/registry" mono "$runner" tests/bin/Release/net48/ExtensionsInfo.Tests.dll -parallel none

#!/usr/bin/env bash
# Builds everything and runs all tests (xunit under Mono, windows under Xvfb).
set -e
cd "$(dirname "$0")"
export MONO_IOMAP=all
dotnet build LorraLin.sln -v q -nologo
root=$PWD
runner=$(find "${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48" -name xunit.console.exe)
# The tests run in a scratch folder: it holds TSTORE.pem, Mono's registry and the per-user files.
work=$(mktemp -d)
mkdir -p "$work/registry" "$work/config"
cd "$work"
export MONO_REGISTRY_PATH="$work/registry" XDG_CONFIG_HOME="$work/config"
xvfb-run -a mono "$runner" "$root/tests/bin/Debug/net48/LorraLin.Tests.dll" -noappdomain -parallel none "$@"

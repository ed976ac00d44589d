#!/usr/bin/env bash
# Builds the solution and runs every test under Mono in a virtual display. WinForms (the
# Grasshopper side) and Eto's GTK 3 (the licence agreement window) share one test process, so
# WinForms is kept from loading GTK 2, which cannot live beside GTK 3.
set -euo pipefail
cd "$(dirname "$0")"
config="${TMPDIR:-/tmp}/zenvinia-mono.config"
sed 's|<dllmap dll="libgtk-x11-2.0" target="[^"]*"|<dllmap dll="libgtk-x11-2.0" target="libgtk-x11-2.0-not-loaded.so"|' /etc/mono/config > "$config"
export MONO_CONFIG="$config" MONO_IOMAP=all
xvfb-run -a dotnet test ZenviNia.sln "$@"

#!/usr/bin/env bash
# Starts the conferencing server stand-in in the background (loopback: OCI-P ports 2208 and 2209,
# moderator-client HTTP 8080) and the Outlook stand-in's host program with the add-in loaded, which
# reads typed commands (type help). Options go to the host: --version 16.0.0.0|11.0.0.0,
# --language <LCID>, --user <name>, --email <address>.
# The state stays in $LORRALIN_HOME (default ~/.lorralin): Mono's registry (HKLM, with the add-in's
# installPath), the server's certificate TSTORE.pem and its log. The add-in's per-user settings
# and log are in the usual per-user folder (~/.config/DorlaVex/...).
set -e
root="$(cd "$(dirname "$0")" && pwd)"
host="$root/stubs/Outlook/Host/bin/Debug/net48/OutlookHost.exe"
server="$root/stubs/OciServer/bin/Debug/net48/OciServer.exe"
if [ ! -f "$host" ] || [ ! -f "$server" ] || [ -n "$(find "$root/LorraLin" "$root/BWNet" "$root/stubs" -newer "$host" \( -name '*.cs' -o -name '*.xml' -o -name '*.properties' \) -not -path '*/obj/*' -not -path '*/bin/*' | head -1)" ]; then
    dotnet build "$root/stubs/OciServer/OciServer.csproj" -v q -nologo >&2
    dotnet build "$root/stubs/Outlook/Host/OutlookHost.csproj" -v q -nologo >&2
fi
state="${LORRALIN_HOME:-$HOME/.lorralin}"
mkdir -p "$state/registry"
# The add-in looks for TSTORE.pem (the server's certificate, for TLS) in the working folder.
cd "$state"
export MONO_IOMAP=all MONO_REGISTRY_PATH="$state/registry"
mono "$server" --port 2208 --secure-port 2209 --http-port 8080 --cert-pem TSTORE.pem > server.log 2>&1 &
server_pid=$!
trap 'kill $server_pid 2>/dev/null' EXIT
for i in $(seq 50); do
    grep -q listening server.log && break
    kill -0 $server_pid 2>/dev/null || { cat server.log >&2; break; }
    sleep 0.2
done
if [ -n "${DISPLAY:-}" ]; then
    mono "$host" "$@"
else
    xvfb-run -a mono "$host" "$@"
fi

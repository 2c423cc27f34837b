#!/usr/bin/env bash
# Starts the stand-in setup: builds the solution, starts the stand-in phone server (stubs/Server) and runs the
# stand-in Outlook (stubs/Outlook) with the add-in under Mono, under Xvfb when no display is set. The server is
# stopped when Outlook exits. stubs/Windows (the stand-in explorer.exe) comes first on PATH.
# Usage: ./start.sh [mailbox.xml]   (default: the sample mailbox stubs/Outlook/sample-mailbox.xml)
set -euo pipefail
mailbox=()
[ $# -gt 0 ] && mailbox=("$(realpath "$1")")
cd "$(dirname "$0")"
dotnet build myPortalSmartAddin.slnx -nologo -v q
stubs/Server/start-server.sh
trap 'kill "$(cat stubs/Server/server.pid)" 2>/dev/null || true' EXIT
export PATH="$PWD/stubs/Windows:$PATH"
run=(mono stubs/Outlook/bin/Debug/net48/OutlookStandIn.exe "${mailbox[@]}")
[ -z "${DISPLAY:-}" ] && run=(xvfb-run -a "${run[@]}")
"${run[@]}"

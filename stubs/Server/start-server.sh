#!/usr/bin/env bash
# Starts the stand-in phone server (stubs/Server) in the background on loopback: https 8802, http 8801, the update
# files on https 443. Makes its self-signed certificate (localhost, 127.0.0.1) if missing and makes Mono trust it.
# Usage: stubs/Server/start-server.sh [--version 1.2.0.0] [--users FILE] [--http-port N] [--https-port N] [--update-port N]
#   --version is the update version the server offers. A running instance (server.pid) is stopped first.
#   Output (one line per command): stubs/Server/server.log.  Stop: kill $(cat stubs/Server/server.pid)
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
cd "$here"
port=8802
args=("$@")
for ((i = 0; i < ${#args[@]} - 1; i++)); do [ "${args[i]}" = "--https-port" ] && port=${args[i+1]}; done

mkdir -p cert
if [ ! -s cert/server.crt ] || [ ! -s cert/server.key ]; then
  openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -keyout cert/server.key -out cert/server.crt \
    -subj "/CN=Stand-in phone server" -addext "subjectAltName=DNS:localhost,DNS:127.0.0.1,IP:127.0.0.1" \
    -addext "basicConstraints=critical,CA:TRUE" 2>/dev/null
fi
# Mono's TLS (btls) trusts the PEM files named <subject hash>.0 in its user store. DNS:127.0.0.1 is there because
# Mono matches a host given as an IP address against the DNS names only.
trust="$HOME/.config/.mono/new-certs/Trust"
mkdir -p "$trust"
cp cert/server.crt "$trust/$(openssl x509 -noout -subject_hash -in cert/server.crt).0"

if [ -f server.pid ] && kill -0 "$(cat server.pid)" 2>/dev/null; then
  kill "$(cat server.pid)"
  for _ in $(seq 50); do kill -0 "$(cat server.pid)" 2>/dev/null || break; sleep 0.2; done
fi
out=$(dotnet build Server.csproj -nologo -v q -o bin/out 2>&1) || { echo "$out" >&2; exit 1; }
nohup dotnet bin/out/StandInPhoneServer.dll --users users.txt --cert cert/server.crt --key cert/server.key "$@" \
  > server.log 2>&1 < /dev/null &
echo $! > server.pid
for _ in $(seq 150); do
  if curl -s -o /dev/null --cacert cert/server.crt "https://127.0.0.1:$port/cgi-bin/gadgetapi?cmd=Getversion"; then
    echo "stand-in phone server running, pid $(cat server.pid), log $here/server.log"
    exit 0
  fi
  kill -0 "$(cat server.pid)" 2>/dev/null || break
  sleep 0.2
done
echo "stand-in phone server did not start:" >&2
cat server.log >&2
exit 1

#!/usr/bin/env bash
# Starts the platform stand-in (stubs/VeldeDorServer) in the background, https and wss on one
# loopback port, and waits until it answers. Makes its certificate (stubs/VeldeDorServer/cert/)
# if missing and trusts it for Mono.
# Usage: bash stubs/start-platform.sh [port] [api]    (8445 and 80 by default; api 80 or 60)
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
server="$here/VeldeDorServer"
port=${1:-8445}
api=${2:-80}
cert="$server/cert"

answers() { curl -sk -o /dev/null "https://localhost:$port/"; }
if answers; then
  echo "platform stand-in already answers on port $port"
  exit 0
fi

if [ ! -f "$cert/cert.pem" ]; then
  mkdir -p "$cert"
  openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj "/CN=localhost/O=VeldeDorServer $(date +%s%N)" \
    -addext "subjectAltName=DNS:localhost,IP:127.0.0.1" -addext "basicConstraints=critical,CA:TRUE" \
    -keyout "$cert/key.pem" -out "$cert/cert.pem" 2>/dev/null
fi
cert-sync --user "$cert/cert.pem" >/dev/null

dotnet build "$server/VeldeDorServer.csproj" -c Release -o "$server/bin/run" -v q -nologo >/dev/null
nohup dotnet "$server/bin/run/VeldeDorServer.dll" --port "$port" --api "$api" \
  --cert "$cert/cert.pem" --key "$cert/key.pem" >"$server/bin/server-$port.log" 2>&1 &

for _ in $(seq 60); do
  if answers; then
    echo "platform stand-in (API $api) answers on https://localhost:$port"
    exit 0
  fi
  sleep 1
done
echo "platform stand-in did not start; see $server/bin/server-$port.log" >&2
exit 1

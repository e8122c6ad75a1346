#!/usr/bin/env bash
# Starts the relay stand-in (src/Program.cs) on https://127.0.0.1:9933, streaming the chat file $1.
# Makes its server certificate when it is missing or about to expire, trusted for Mono by cert-sync.
set -e
here=$(cd "$(dirname "$0")" && pwd)
cert="$HOME/.alravia-relay"
mkdir -p "$cert"
if ! openssl x509 -checkend 86400 -noout -in "$cert/server.crt" >/dev/null 2>&1; then
  openssl req -x509 -newkey rsa:2048 -nodes -keyout "$cert/server.key" -out "$cert/server.crt" -days 30 \
    -subj "/CN=127.0.0.1" -addext "subjectAltName=DNS:127.0.0.1,IP:127.0.0.1,DNS:localhost" 2>/dev/null
  cert-sync --user "$cert/server.crt" >/dev/null
fi
exec dotnet "$here/bin/Debug/net10.0/RelayServer.dll" "$1" "$cert/server.crt" "$cert/server.key"

#!/usr/bin/env bash
# Builds the solution, starts the gateway stand-in (stubs/AliveServer) on a free localhost port,
# runs the command given as one argument with that port in GATEWAY_PORT, and stops the stand-in
# afterwards, whether the command passes or fails.
set -u
cd "$(dirname "$0")/.."
mkdir -p "$HOME/.local/share"  # LocalApplicationData, where the key store writes
# Makes the development certificate and trusts it for .NET; on Linux it exits 4 all the same.
dotnet dev-certs https --trust >/dev/null 2>&1 || true
dotnet build BackEnd.slnx -v quiet -nologo || exit 1
export GATEWAY_PORT=$(python3 -c 'import socket; s = socket.socket(); s.bind(("127.0.0.1", 0)); print(s.getsockname()[1])')
dotnet stubs/AliveServer/bin/Debug/net10.0/AliveServer.dll --urls "https://localhost:$GATEWAY_PORT" >/dev/null &
server=$!
trap 'kill $server 2>/dev/null' EXIT
for _ in $(seq 60); do
    curl -sk "https://localhost:$GATEWAY_PORT/api/Alive" >/dev/null && break
    sleep 0.5
done
bash -c "$1"

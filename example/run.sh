#!/usr/bin/env bash
# Sobe o stand-in de SQL Server (stubs/SqlServer) na porta do example.ini, roda o exemplo com os
# argumentos dados e derruba o stand-in.
set -euo pipefail
cd "$(dirname "$0")/.."

PORTA=$(sed -n 's/^SERVIDOR=.*,\([0-9]*\).*$/\1/p' example/example.ini | head -n 1)
dotnet build example/Exemplo.csproj -nologo -v q >/dev/null
dotnet build stubs/SqlServer/SqlServer.csproj -nologo -v q >/dev/null

dotnet stubs/SqlServer/bin/Debug/net10.0/SqlServer.dll "$PORTA" >/dev/null &
STANDIN=$!
trap 'kill $STANDIN 2>/dev/null; wait $STANDIN 2>/dev/null || true' EXIT

for i in $(seq 1 100); do
    (exec 3<>"/dev/tcp/127.0.0.1/$PORTA") 2>/dev/null && break
    sleep 0.1
done

MONO_IOMAP=all mono example/bin/Debug/net48/Exemplo.exe "$@"

#!/usr/bin/env bash
# Starts the game: builds if needed, starts the game's server stand-in on 127.0.0.1 and runs the
# player, which reads commands from standard input. Optional argument: the first scene.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build stubs/Player/Player.csproj -v q -nologo >&2
dotnet build stubs/ApiServer/ApiServer.csproj -v q -nologo >&2
port=${API_SERVER_PORT:-8085}
prefs=${GAME_PREFS:-playerprefs.txt}
export API_SERVER_USERS=${API_SERVER_USERS:-$(dirname "$prefs")/server-users.txt}
dotnet stubs/ApiServer/bin/Debug/net10.0/ApiServer.dll "$port" > "${TMPDIR:-/tmp}/game-server.log" &
server=$!
trap 'kill $server 2>/dev/null' EXIT
for i in $(seq 100); do (echo > /dev/tcp/127.0.0.1/$port) 2>/dev/null && break; sleep 0.1; done
export http_proxy="http://127.0.0.1:$port"
dotnet stubs/Player/bin/Debug/net10.0/Player.dll "$@"

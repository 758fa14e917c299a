#!/bin/bash
# Starts the game server stand-in on 127.0.0.1 (port GAME_SERVER_PORT, else 8787) and, once it listens, the player
# pointed at it. The player reads its commands from standard input (touch NAME, hold NAME ONTO, back, wait SECONDS,
# screen, pause, resume, send OBJECT METHOD [TEXT], page MESSAGE, quit).
# The server's state and the device's storage are kept in .player/ of the checkout, so a second start logs in as
# the saved player.
set -e
cd "$(dirname "$0")/../.."
port=${GAME_SERVER_PORT:-8787}
mkdir -p .player
dotnet build stubs/Server/Server.csproj > .player/build.log && dotnet build stubs/Player/Player.csproj >> .player/build.log ||
	{ cat .player/build.log >&2; exit 1; }
dotnet stubs/Server/bin/Debug/net10.0/GameServerStandIn.dll $port .player/server-state < /dev/null &
server=$!
trap 'kill $server' EXIT
until (exec 3<> /dev/tcp/127.0.0.1/$port) 2> /dev/null; do kill -0 $server; sleep 0.2; done
GAME_SERVER_URL=http://127.0.0.1:$port UNITY_DATA_PATH=.player dotnet stubs/Player/bin/Debug/net10.0/Player.dll

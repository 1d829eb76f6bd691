#!/bin/bash
# Starts the program: the shop-server replacement on 127.0.0.1 (SHOP_PORT, default 8765), then the Player, which
# builds the login scene and takes commands on stdin (see README). SHOP_ROOT points the program's IUrl.root at the server.
set -e
cd "$(dirname "$0")"
dotnet build example/Player.csproj -nologo -v q >&2
dotnet build stubs/ShopServer/ShopServer.csproj -nologo -v q >&2
port=${SHOP_PORT:-8765}
mono stubs/ShopServer/bin/Debug/net48/ShopServer.exe "$port" > .persistent-shop.log 2>&1 &
server=$!
trap 'kill $server 2>/dev/null' EXIT
sleep 1
SHOP_ROOT="http://127.0.0.1:$port/index.php?" mono example/bin/Debug/net48/Player.exe

#!/usr/bin/env bash
# bash run.sh test | example: starts the SQL Server stand-in (stubs/SqlServer, 127.0.0.1:14330,
# a new database from db/schema.sql), then runs the tests or the example under Xvfb. For the
# example it also serves the update server's stand-in (stubs/updates) on 127.0.0.1:80; the tests
# start and stop that server themselves. updates.example is pointed at 127.0.0.1 in /etc/hosts.
set -euo pipefail
cd "$(dirname "$0")"
grep -q "updates.example" /etc/hosts || echo "127.0.0.1 updates.example" >> /etc/hosts
unset http_proxy HTTP_PROXY
dotnet build stubs/SqlServer -v q -nologo
dotnet stubs/SqlServer/bin/Debug/net10.0/SqlServer.dll 14330 db/schema.sql &
trap 'kill $(jobs -p) 2>/dev/null' EXIT
for i in $(seq 1 60); do (echo > /dev/tcp/127.0.0.1/14330) 2>/dev/null && break; sleep 1; done
case "${1:-}" in
  test) xvfb-run -a dotnet test tests ;;
  example)
    python3 -m http.server 80 --bind 127.0.0.1 --directory stubs/updates > /dev/null 2>&1 &
    dotnet build example -v q -nologo
    xvfb-run -a mono example/bin/Debug/net48/Example.exe ;;
  *) echo "usage: bash run.sh test|example" >&2; exit 2 ;;
esac

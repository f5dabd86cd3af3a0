#!/usr/bin/env bash
# 起動: データベースの代役を起動し、ホストの代役 (MultimarkerHost) からプラグインを開きます。
# 画面の無い機械では Xvfb を起動して DISPLAY を設定してから実行してください。
set -euo pipefail
cd "$(dirname "$0")/.."
bash stubs/db-start.sh
dotnet build stubs/MultimarkerHost/MultimarkerHost.csproj -nologo -v q
exec mono stubs/MultimarkerHost/bin/Debug/net48/MultimarkerHost.exe "$@"

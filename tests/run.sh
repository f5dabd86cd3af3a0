#!/usr/bin/env bash
# テスト: データベースの代役を空の Multimarker データベースで起動し、全テストをビルドして Mono で実行します。
# 最後に「N passed, N failed」を1行出力し、失敗があれば 1 で終わります。
set -euo pipefail
cd "$(dirname "$0")/.."

bash stubs/db-start.sh --fresh
dotnet build tests/mm60PlgSv.Tests/mm60PlgSv.Tests.csproj -nologo -v q

# 画面はいつも専用の Xvfb（空いている番号）を使う
d=97
while [ -e /tmp/.X$d-lock ]; do d=$((d + 1)); done
Xvfb :$d -screen 0 1280x1024x24 >/dev/null 2>&1 &
XVFB_PID=$!
trap 'kill $XVFB_PID 2>/dev/null || true' EXIT
export DISPLAY=:$d
sleep 1

packages=$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')
result=$(mktemp -d)/result.xml
set +e
mono "$packages/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe" \
    tests/mm60PlgSv.Tests/bin/Debug/net48/mm60PlgSv.Tests.dll -noshadow -xml "$result" "$@"
code=$?
set -e

python3 - "$result" <<'PY'
import sys, xml.etree.ElementTree as ET
try:
    a = ET.parse(sys.argv[1]).getroot().find('assembly')
    print(f"{int(a.get('passed'))} passed, {int(a.get('failed')) + int(a.get('errors', '0'))} failed")
except Exception:
    print("0 passed, 1 failed")
PY
exit $code

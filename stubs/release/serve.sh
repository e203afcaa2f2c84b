#!/usr/bin/env bash
# Stand-in release server: makes a release folder from the built HAN.Win.exe and HAN.Module.dll, adds
# small placeholder files for MELNERAUtilities.dll, HAN.Module.Win.dll and Model.xafml (not built here),
# and serves the folder on 127.0.0.1 with python3's http.server.
# Usage: bash stubs/release/serve.sh PORT RELEASE_FOLDER [BUILD_FOLDER]
set -euo pipefail
port=${1:?port}
release=${2:?release folder}
build=${3:-$(dirname "$0")/../../HAN.Win/bin/Debug/net48}
mkdir -p "$release"
cp "$build/HAN.Win.exe" "$build/HAN.Module.dll" "$release/"
for file in MELNERAUtilities.dll HAN.Module.Win.dll Model.xafml; do
    echo "placeholder for $file, which is not built here" > "$release/$file"
done
exec python3 -m http.server "$port" --bind 127.0.0.1 --directory "$release"

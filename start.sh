#!/bin/bash
# Starts the SABnzbd stand-in (stubs/) with a sample queue on localhost:${PORT:-8080}, then the
# monitor pointed at it, from the folder run/ (its config and the stand-in's queue file live
# there). Without a display both run headless under Xvfb, with trayer as the system tray.
# Build first with the README's command.
set -e
top="$(cd "$(dirname "$0")" && pwd)"
port="${PORT:-8080}"
trap 'kill $(jobs -p) 2>/dev/null' EXIT

mkdir -p "$top/run"
cd "$top/run"
[ -f queue.txt ] || cp "$top/stubs/sample-queue.txt" queue.txt
cat > sabnzbdmonitor.cfg <<CFG
SABnzbdAddress=http://localhost:$port/
SABnzbdApiKey=stand-in-key
pollinterval=5000
balloonPopupNewJobs=New in the queue:[!NEWLINE][!NEWJOBS]
CFG

mono "$top/stubs/bin/SABnzbdStub.exe" "$port" stand-in-key queue.txt 750 &
export PATH="$top/stubs:$PATH"

if [ -z "$DISPLAY" ]; then
    export DISPLAY=:99
    Xvfb "$DISPLAY" -screen 0 1024x768x24 &
    sleep 1
    trayer --edge top --align right --widthtype pixel --width 200 --height 24 &
fi
sleep 1
mono "$top/src/bin/SABnzbdMonitor.exe"

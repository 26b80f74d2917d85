#!/usr/bin/env bash
# Starts the handheld program (TalteVan.FlowTracker.Desktop, desktop mode) with the probe stand-in
# on a serial line: socat makes a pty pair, ProbeEmulator answers on one end and the handheld
# opens the other through TALTEVAN_PROBE_PORT. Both load the serial-cable stand-in
# (libserialcable.so, LD_PRELOAD) so that Mono's SerialPort opens a pty.
#   run-handheld.sh [VELOCITY [DEPTH [TEMPERATURE]]]     (m/s, m, degrees C)
# Lines typed while it runs ("velocity 0.8", "depth 0.4", "temperature 12") go to the emulator.
# It ends when the handheld program ends (including the one restart of a first run).
set -e
here=$(cd "$(dirname "$0")" && pwd)
bin=$here/bin/Debug
exe=$here/../../023_TalteVanUI/bin/Debug/TalteVan.FlowTracker.Desktop.exe
lines=$(mktemp -d)
socat pty,raw,echo=0,link="$lines/probe" pty,raw,echo=0,link="$lines/handheld" &
socat_pid=$!
trap 'kill $emulator_pid $socat_pid 2>/dev/null; rm -rf "$lines"' EXIT
while [ ! -e "$lines/probe" ] || [ ! -e "$lines/handheld" ]; do sleep 0.1; done

export LD_PRELOAD=$bin/libserialcable.so
mono "$bin/ProbeEmulator.exe" "$lines/probe" --velocity "${1:-0.3}" --depth "${2:-0.3}" --temperature "${3:-20}" <&0 &
emulator_pid=$!
TALTEVAN_PROBE_PORT=$lines/handheld mono "$exe"
# A first run restarts the program once; wait for every program started with this port.
while grep -qs "TALTEVAN_PROBE_PORT=$lines/handheld" /proc/[0-9]*/environ; do sleep 1; done

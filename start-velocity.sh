#!/usr/bin/env bash
# Starts the built program (Velocity/bin/Debug/net48/Velocity.exe) under Mono with what it needs
# from stubs/: the local server standing in for the docset mirrors and the update server
# (stubs/server, reached through http_proxy/https_proxy, its certificate trusted with cert-sync),
# the msiexec/xdg-open/explorer.exe stand-ins (stubs/bin first on PATH) and MONO_IOMAP=all for the
# code's backslash paths; under xvfb-run when there is no display. Arguments go to the program.
# Options by environment: VELOCITY_STUB_LATEST_VERSION=3.1.0 (version the update server offers; default 3.0.0),
# VELOCITY_STUB_PROXY_AUTH=user:pass (the proxy asks for credentials), VELOCITY_STUB_PORT (default:
# a free port), VELOCITY_STUB_LOG (what the bin stand-ins record; default /tmp/velocity-stubs.log),
# VELOCITY_STUB_SERVER_LOG (requests seen by the server; default /tmp/velocity-stub-server.log).
set -euo pipefail
repo="$(cd "$(dirname "${BASH_SOURCE[0]}")" && pwd)"
exe="$repo/Velocity/bin/Debug/net48/Velocity.exe"
[ -f "$exe" ] || { echo "$exe not found: build first (see README)" >&2; exit 1; }
if [ -z "${DISPLAY:-}" ]; then
	exec xvfb-run -a bash "$0" "$@"
fi

server="$repo/stubs/server"
python3 "$server/make_samples.py" --if-missing
python3 "$server/make_samples.py" --latest-version "${VELOCITY_STUB_LATEST_VERSION:-3.0.0}"
bash "$server/make_cert.sh"
cert-sync --quiet --user "$server/certs/ca.pem"

server_log="${VELOCITY_STUB_SERVER_LOG:-/tmp/velocity-stub-server.log}"
python3 -u "$server/server.py" --port "${VELOCITY_STUB_PORT:-0}" > "$server_log" 2>&1 &
server_pid=$!
trap 'kill "$server_pid" 2>/dev/null || true' EXIT
port=""
for _ in $(seq 50); do
	port="$(sed -n 's/^listening on 127\.0\.0\.1:\([0-9]*\).*/\1/p' "$server_log")"
	[ -n "$port" ] || ! kill -0 "$server_pid" 2>/dev/null && break
	sleep 0.1
done
[ -n "$port" ] || { echo "the stub server did not start:" >&2; cat "$server_log" >&2; exit 1; }

export http_proxy="http://127.0.0.1:$port" https_proxy="http://127.0.0.1:$port"
export HTTP_PROXY="$http_proxy" HTTPS_PROXY="$https_proxy" no_proxy="localhost,127.0.0.1" NO_PROXY="localhost,127.0.0.1"
export PATH="$repo/stubs/bin:$PATH" MONO_IOMAP=all
# Marks the program and what it starts (the updater, the program it restarts) to wait for them.
session="velocity-$$-$RANDOM"
export VELOCITY_STUB_SESSION="$session"
status=0
mono --debug "$exe" "$@" || status=$?

# After an update the updater starts the program again: keep the server (and the display) until
# every process of this session has ended.
others() {
	local e p
	for e in /proc/[0-9]*/environ; do
		p="${e#/proc/}"; p="${p%/environ}"
		[ "$p" != $$ ] && [ "$p" != "$BASHPID" ] && grep -qa "VELOCITY_STUB_SESSION=$session" "$e" 2>/dev/null && return 0
	done
	return 1
}
# A process found in the scan may start the next one and end before the scan reaches it: look twice.
while others || { sleep 1; others; }; do sleep 1; done
exit "$status"

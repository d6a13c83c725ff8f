#!/usr/bin/env bash
# Builds everything, then runs all tests in a private network namespace that has only its own
# loopback and whose resolver asks the tests' dnsmasq, so that nothing a test does leaves this
# machine. Starts the test servers there (servers.sh) and stops them at the end.
set -euo pipefail
cd "$(dirname "$0")/.."
if [ -z "${TEST_STATE:-}" ]; then
	dotnet build Security.sln -nologo -v q
	TEST_STATE=$(mktemp -d)
	export TEST_STATE
	exec unshare --net --mount "$0" "$@"
fi
ip link set lo up
echo "nameserver 127.0.0.1" > "$TEST_STATE/resolv.conf"
mount --bind "$TEST_STATE/resolv.conf" /etc/resolv.conf
tests/servers.sh start
trap 'tests/servers.sh stop; rm -rf "$TEST_STATE"' EXIT
export DNSAPI_SERVER=127.0.0.1:53 MONO_IOMAP=all MONO_MWF_SCALING=disable http_proxy=http://127.0.0.1:9 POP3_MAILDIR="$TEST_STATE/mail/test" BROWSER="$PWD/tests/browser.sh"
umask 000
runner=${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe
status=0
xvfb-run -a mono "$runner" tests/bin/Debug/net48/Tests.dll -noshadow -parallel none "$@" | tee "$TEST_STATE/out.txt" || status=$?
# The plain closing line: passed and failed counts from xunit's summary.
sed -n 's/.*Total: \([0-9]*\), Errors: \([0-9]*\), Failed: \([0-9]*\), Skipped: \([0-9]*\).*/\1 \2 \3 \4/p' "$TEST_STATE/out.txt" |
	while read -r total errors failed skipped; do echo "$((total - failed - skipped)) passed, $((failed + errors)) failed"; done
exit "$status"

#!/usr/bin/env bash
# servers.sh start|stop: the tests' servers on 127.0.0.1, with their state in $TEST_STATE:
# dnsmasq on port 53 (servers/dnsmasq.conf) and dovecot's POP3 on port 110 with one user,
# "test", password "secret", whose maildir is $TEST_STATE/mail/test.
set -eu
here=$(cd "$(dirname "$0")" && pwd)
: "${TEST_STATE:?set TEST_STATE to a folder for the state of the servers}"
case "${1:-}" in
start)
	mkdir -p "$TEST_STATE/mail"
	chmod 755 "$TEST_STATE"
	chmod 777 "$TEST_STATE/mail"
	printf 'test:{PLAIN}secret\n' > "$TEST_STATE/passwd"
	sed "s#@STATE@#$TEST_STATE#g" "$here/servers/dovecot.conf" > "$TEST_STATE/dovecot.conf"
	dovecot -c "$TEST_STATE/dovecot.conf"
	dnsmasq --conf-file="$here/servers/dnsmasq.conf" --pid-file="$TEST_STATE/dnsmasq.pid"
	;;
stop)
	dovecot -c "$TEST_STATE/dovecot.conf" stop || true
	kill "$(cat "$TEST_STATE/dnsmasq.pid")" || true
	;;
*)
	echo "usage: TEST_STATE=DIR $0 start|stop" >&2
	exit 2
	;;
esac

#!/usr/bin/env bash
# The test command: starts the servers the tests use, then builds and runs all tests under Xvfb.
# A news server (INN 2) on port 119 with the groups test.alpha and test.beta and their articles,
# and a POP3 server (Dovecot) on 127.0.0.1:1110 with the users alice and bob (password: secret),
# whose mailboxes the tests fill. Needs Debian's inn2, dovecot-pop3d, mono-devel and xvfb.
set -eu
dir=/tmp/email-extractor-servers
mkdir -p "$dir/run" "$dir/mail/alice/Maildir/"{cur,new,tmp} "$dir/mail/bob/Maildir/"{cur,new,tmp}

pgrep -u news -x innd >/dev/null || { su news -s /bin/sh -c /usr/lib/news/bin/rc.news </dev/null >"$dir/innd.log" 2>&1 & }
for i in $(seq 60); do (exec 3<>/dev/tcp/127.0.0.1/119) 2>/dev/null && break; sleep 1; done
post() { # post FROM GROUPS: one article through the server's POST command
  exec 3<>/dev/tcp/127.0.0.1/119; read -r -u 3 _
  printf 'MODE READER\r\n' >&3; read -r -u 3 _
  printf 'POST\r\n' >&3; read -r -u 3 _
  printf 'From: %s\r\nNewsgroups: %s\r\nSubject: test\r\n\r\nbody\r\n.\r\n' "$1" "$2" >&3; read -r -u 3 _
  printf 'QUIT\r\n' >&3; exec 3>&-
}
if ! grep -q '^test.alpha ' /var/lib/news/active; then
  /usr/lib/news/bin/ctlinnd newgroup test.alpha >/dev/null
  /usr/lib/news/bin/ctlinnd newgroup test.beta >/dev/null
  post 'Alice Example <alice@example.org>' test.alpha
  post 'bob@sample.net (Bob)' test.alpha,test.beta
fi

cat >"$dir/dovecot.conf" <<CONF
protocols = pop3
listen = 127.0.0.1
base_dir = $dir/run
log_path = $dir/dovecot.log
ssl = no
disable_plaintext_auth = no
auth_mechanisms = plain
auth_failure_delay = 0
mail_location = maildir:$dir/mail/%u/Maildir
passdb {
  driver = passwd-file
  args = scheme=PLAIN $dir/users
}
userdb {
  driver = static
  args = uid=nobody gid=nogroup home=$dir/mail/%u
}
service pop3-login {
  inet_listener pop3 {
    port = 1110
  }
}
CONF
printf 'alice:{PLAIN}secret\nbob:{PLAIN}secret\n' >"$dir/users"
chown -R nobody:nogroup "$dir/mail"
pgrep -x dovecot >/dev/null || dovecot -c "$dir/dovecot.conf" </dev/null >/dev/null 2>&1

cd "$(dirname "$0")/.."
MONO_IOMAP=all xvfb-run -a dotnet test tests --blame-hang-timeout 120s 2>&1 | tee "$dir/test.log"
status=${PIPESTATUS[0]}
sed -n 's/.*Failed: *\([0-9]*\), Passed: *\([0-9]*\),.*/\2 passed, \1 failed/p' "$dir/test.log" | tail -1
exit "$status"

#!/usr/bin/env bash
# Stand-in for the Coordinator's sign-in (the Coordinator is not part of this project). It makes a
# v1 client certificate valid for the coming days, puts it with its key into Mono's CurrentUser\My
# store and writes ../Coordinator/LastLogin.bin beside the client's output folder, in the layout of
# MainUI.cacheLogin: tag 1 SignedIn = true, tag 3 the certificate's SHA-1 hash.
# Usage: coordinator-signin.sh CLIENT_OUTPUT_FOLDER [DAYS_VALID, 7 by default]
set -e
dir=$(mktemp -d)
openssl req -new -newkey rsa:2048 -nodes -keyout "$dir/c.key" -subj "/CN=Coordinator $(date +%s%N)" -out "$dir/c.csr" 2>/dev/null
openssl x509 -req -in "$dir/c.csr" -signkey "$dir/c.key" -days "${2:-7}" -sha256 -out "$dir/c.crt" 2>/dev/null
openssl pkcs12 -export -legacy -in "$dir/c.crt" -inkey "$dir/c.key" -passout pass:coordinator -out "$dir/c.pfx"
certmgr -add -c My "$dir/c.crt" >/dev/null
certmgr -importKey -c -p coordinator My "$dir/c.pfx" >/dev/null
hash=$(openssl x509 -noout -fingerprint -sha1 -in "$dir/c.crt" | sed 's/.*=//; s/://g')
mkdir -p "$1/../Coordinator"
printf "\x08\x01\x1a\x14$(echo "$hash" | sed 's/../\\x&/g')" > "$1/../Coordinator/LastLogin.bin"
rm -rf "$dir"

#!/usr/bin/env bash
# Stand-in for the servers' real TLS certificates: makes a local CA and a certificate signed by it
# for the host names the program reaches over https (downloads.example, the *.kapeli.com mirrors),
# in stubs/server/certs/ (git-ignored). Does nothing when they exist. Trust it with
#   cert-sync --user stubs/server/certs/ca.pem
set -euo pipefail
dir="$(cd "$(dirname "$0")" && pwd)/certs"
[ -f "$dir/server.pem" ] && [ -f "$dir/server.key" ] && [ -f "$dir/ca.pem" ] && exit 0
mkdir -p "$dir"
cd "$dir"
openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj "/CN=Velocity stub server CA" \
	-addext "basicConstraints=critical,CA:TRUE" -addext "keyUsage=critical,keyCertSign,cRLSign" \
	-keyout ca.key -out ca.pem 2>/dev/null
openssl req -newkey rsa:2048 -nodes -subj "/CN=downloads.example" -keyout server.key -out server.csr 2>/dev/null
printf '%s\n' "subjectAltName=DNS:downloads.example,DNS:*.kapeli.com,DNS:kapeli.com,DNS:localhost,IP:127.0.0.1" \
	"basicConstraints=CA:FALSE" "extendedKeyUsage=serverAuth" > server.ext
openssl x509 -req -in server.csr -CA ca.pem -CAkey ca.key -CAcreateserial -days 3650 -sha256 \
	-extfile server.ext -out server.pem 2>/dev/null
cat ca.pem >> server.pem
rm -f server.csr server.ext ca.srl
echo "made $dir/server.pem (CA: $dir/ca.pem)"

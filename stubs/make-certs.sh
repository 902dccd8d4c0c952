#!/usr/bin/env bash
# Stand-in identity server: makes a test CA and a certificate for localhost signed by it, in
# stubs/IdentityServer/certs (kept out of git), and makes this machine trust the CA
# (update-ca-certificates, and cert-sync for Mono's store).
set -euo pipefail
dir="$(cd "$(dirname "$0")" && pwd)/IdentityServer/certs"
mkdir -p "$dir"
cd "$dir"

if [ ! -f localhost.crt ]; then
  openssl req -x509 -newkey rsa:2048 -nodes -sha256 -days 3650 -keyout ca.key -out ca.crt \
    -subj "/CN=Security stand-in test CA $(date +%s%N)" \
    -addext "basicConstraints=critical,CA:TRUE" -addext "keyUsage=critical,keyCertSign,cRLSign" 2>/dev/null
  openssl req -newkey rsa:2048 -nodes -keyout localhost.key -out localhost.csr -subj "/CN=localhost" 2>/dev/null
  printf 'subjectAltName=DNS:localhost\nbasicConstraints=CA:FALSE\nkeyUsage=digitalSignature,keyEncipherment\nextendedKeyUsage=serverAuth\n' > localhost.ext
  openssl x509 -req -sha256 -days 825 -in localhost.csr -CA ca.crt -CAkey ca.key -CAcreateserial \
    -extfile localhost.ext -out localhost.crt 2>/dev/null
fi
# The same certificate and key for the tests' server on the socket protocol, in a form Mono reads.
if [ ! -f localhost.pfx ]; then
  openssl pkcs12 -export -in localhost.crt -inkey localhost.key -out localhost.pfx -passout pass: \
    -keypbe PBE-SHA1-3DES -certpbe PBE-SHA1-3DES -macalg sha1
fi

trusted=/usr/local/share/ca-certificates/security-stand-in-$(openssl x509 -in ca.crt -noout -fingerprint -sha1 | cut -d= -f2 | tr -d :).crt
sudo=""
[ "$(id -u)" -eq 0 ] || sudo=sudo
if [ ! -f "$trusted" ]; then
  $sudo cp ca.crt "$trusted"
  $sudo update-ca-certificates >/dev/null
fi
# Mono's own store, for the program's tests under Mono.
if command -v cert-sync >/dev/null 2>&1; then
  $sudo cert-sync /etc/ssl/certs/ca-certificates.crt >/dev/null
fi

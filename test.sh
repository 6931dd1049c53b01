#!/usr/bin/env bash
# Installs what the tests need (Mono, for the net48 tests), prepares this machine for the cloud
# service's stand-in, builds everything, and runs the tests against the stand-in. Run it as root.
set -euo pipefail
cd "$(dirname "$0")"

if ! command -v mono >/dev/null; then
  apt-get update -qq
  DEBIAN_FRONTEND=noninteractive apt-get install -y -qq mono-complete >/dev/null
fi

# A test certificate authority and the service's certificate, made once, outside git
pki=/var/lib/peltano-cloud-stand-in
if [ ! -f "$pki/service.pem" ]; then
  mkdir -p "$pki"
  openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj "/CN=Peltano test CA" \
    -keyout "$pki/ca.key" -out "$pki/ca.pem" 2>/dev/null
  openssl req -newkey rsa:2048 -nodes -subj "/CN=manage.conference.example" \
    -keyout "$pki/service.key" -out "$pki/service.csr" 2>/dev/null
  echo "subjectAltName=DNS:manage.conference.example,DNS:webapp.videoservice.example,IP:127.0.0.1" > "$pki/san.ext"
  openssl x509 -req -in "$pki/service.csr" -CA "$pki/ca.pem" -CAkey "$pki/ca.key" -CAcreateserial \
    -days 3650 -extfile "$pki/san.ext" -out "$pki/service.pem" 2>/dev/null
fi
# Trusted by the system, and through update-ca-certificates by Mono
if ! cmp -s "$pki/ca.pem" /usr/local/share/ca-certificates/peltano-test-ca.crt; then
  cp "$pki/ca.pem" /usr/local/share/ca-certificates/peltano-test-ca.crt
  update-ca-certificates >/dev/null
fi
# The service's names point at this machine
for name in manage.conference.example webapp.videoservice.example; do
  grep -q "^127.0.0.1 $name\$" /etc/hosts || echo "127.0.0.1 $name" >> /etc/hosts
done

dotnet build Peltano.Cloud.Outlook.sln

dotnet stubs/CloudService/bin/Debug/net10.0/CloudService.dll "$pki/service.pem" "$pki/service.key" &
service=$!
trap 'kill "$service" 2>/dev/null || true; wait "$service" 2>/dev/null || true' EXIT
for _ in $(seq 100); do
  curl -sf https://manage.conference.example/ls/done >/dev/null && break
  sleep 0.2
done

dotnet test Peltano.Cloud.Outlook.sln --no-build

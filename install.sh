#!/usr/bin/env bash
# Installs what the build, the demo site and the tests need: Debian packages (Mono, the FastCGI
# host, nginx, PostgreSQL, Chromium) and the npm packages of the browser tests.
set -eu
cd "$(dirname "$0")"
packages="mono-complete mono-fastcgi-server4 nginx-light postgresql chromium"
if ! dpkg -s $packages >/dev/null 2>&1; then
  apt-get update -q
  DEBIAN_FRONTEND=noninteractive apt-get install -y -q $packages
fi
npm install --no-audit --no-fund --silent

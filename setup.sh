#!/bin/sh
# Installs what the site needs on Debian, run as root: Mono with its ASP.NET FastCGI host,
# Mono's SQLite provider, nginx, the sqlite3 tool, and the zh_CN.GBK locale (code page 936).
set -e
export DEBIAN_FRONTEND=noninteractive
apt-get update
apt-get install -y mono-devel mono-fastcgi-server4 libmono-sqlite4.0-cil nginx-light sqlite3 locales
locale -a | grep -qi '^zh_CN\.gbk$' || localedef -i zh_CN -f GBK zh_CN.GBK

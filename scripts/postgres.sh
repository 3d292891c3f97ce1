#!/usr/bin/env bash
# Installs PostgreSQL where it is missing, starts the local cluster when it is down, and creates the
# role and database that appsettings.json names (the role may create the tests' own databases).
set -euo pipefail
if ! command -v pg_lsclusters >/dev/null; then
  apt-get update -qq && DEBIAN_FRONTEND=noninteractive apt-get install -y -qq postgresql >/dev/null
fi
read -r version cluster status < <(pg_lsclusters --no-header | awk 'NR==1 {print $1, $2, $4}')
[ "$status" = online ] || pg_ctlcluster "$version" "$cluster" start
as_postgres() { (cd / && runuser -u postgres -- psql -v ON_ERROR_STOP=1 -qtAc "$1"); }
[ "$(as_postgres "SELECT 1 FROM pg_roles WHERE rolname = 'em2s_app'")" = 1 ] || as_postgres "CREATE ROLE em2s_app LOGIN CREATEDB PASSWORD 'em2s_app'"
[ "$(as_postgres "SELECT 1 FROM pg_database WHERE datname = 'em2s'")" = 1 ] || as_postgres "CREATE DATABASE em2s OWNER em2s_app"

#!/usr/bin/env bash
# Starts PostgreSQL when it is not running and creates the role lanravia and the databases named
# as arguments when they are missing; with --fresh first, those databases are dropped and created
# anew (the tables then come from the current code).
set -euo pipefail
fresh=""
if [ "${1:-}" = "--fresh" ]; then fresh=1; shift; fi
if ! pg_isready -q -h 127.0.0.1 -p 5432; then
  service postgresql start
  for i in $(seq 1 30); do pg_isready -q -h 127.0.0.1 -p 5432 && break; sleep 1; done
fi
psql_admin() { su postgres -c "psql -v ON_ERROR_STOP=1 -tAc \"$1\""; }
if [ "$(psql_admin "SELECT 1 FROM pg_roles WHERE rolname='lanravia'")" != "1" ]; then
  psql_admin "CREATE ROLE lanravia LOGIN PASSWORD 'lanravia'"
fi
for db in "$@"; do
  if [ -n "$fresh" ]; then su postgres -c "dropdb --if-exists $db"; fi
  if [ "$(psql_admin "SELECT 1 FROM pg_database WHERE datname='$db'")" != "1" ]; then
    su postgres -c "createdb -O lanravia $db"
  fi
done

#!/usr/bin/env bash
# Builds the solution, starts the example site for the web tests, runs every test and stops the site.
cd "$(dirname "$0")"
export SHAREPOINT_HIVE="$PWD/src/_12"
export PORT=${PORT:-8080}
export SITE_URL=http://127.0.0.1:$PORT
example/serve || { example/serve stop; exit 1; }
dotnet test tests
status=$?
example/serve stop
exit $status

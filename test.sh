#!/usr/bin/env bash
# Builds the solution and runs every test.
set -e
cd "$(dirname "$0")"
export SHAREPOINT_HIVE="$PWD/src/_12"
dotnet test tests

#!/bin/bash
# Installs Mono and MariaDB when missing, starts MariaDB, loads the schema, builds and runs the tests.
set -e
cd "$(dirname "$0")/.."
if ! command -v mono >/dev/null || ! command -v mariadb >/dev/null; then
    apt-get update
    DEBIAN_FRONTEND=noninteractive apt-get install -y mono-complete mariadb-server
fi
mariadb -e "SELECT 1" >/dev/null 2>&1 || /etc/init.d/mariadb start
mariadb -e "CREATE DATABASE IF NOT EXISTS promise;
    CREATE USER IF NOT EXISTS 'pRoMiSeUser'@'localhost' IDENTIFIED BY 'pRoMiSePassword';
    GRANT ALL ON promise.* TO 'pRoMiSeUser'@'localhost';"
mariadb promise < src/ExportImportData.sql
dotnet test tests

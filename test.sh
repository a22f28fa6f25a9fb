#!/bin/bash
# Builds everything and runs every test on a Debian machine; installs what is missing first.
cd "$(dirname "$0")"
SUDO=; [ "$(id -u)" = 0 ] || SUDO=sudo
missing=
for package in mono-devel libmono-system-windows-forms4.0-cil xvfb xauth mariadb-server; do
    dpkg -s $package >/dev/null 2>&1 || missing="$missing $package"
done
if [ -n "$missing" ]; then
    $SUDO apt-get update -q && DEBIAN_FRONTEND=noninteractive $SUDO apt-get install -y -q $missing || exit 1
fi
# MariaDB for the LTT module's database model: started when it is not running, with the login
# of the shipped main configuration (RENDANOR.LTT.Config/Config/MainConfig.xml).
if ! mariadb -e "SELECT 1" >/dev/null 2>&1; then
    $SUDO service mariadb start >/dev/null || exit 1
fi
$SUDO mariadb -e "CREATE USER IF NOT EXISTS 'ltt'@'localhost' IDENTIFIED BY 'ltt'; GRANT ALL PRIVILEGES ON \`LttMeas%\`.* TO 'ltt'@'localhost';" || exit 1
export MONO_IOMAP=all
# Without a sound card, sounds go to ALSA's null device (the scanner dialog plays an alarm).
[ -d /proc/asound/card0 ] || export ALSA_CONFIG_PATH="$PWD/tests/asound.conf"
xvfb-run -a dotnet test RENDANOR.sln -m:1 2>&1 | tee test.log
status=${PIPESTATUS[0]}
awk '/^(Passed|Failed)!/ { for (i = 1; i <= NF; i++) { if ($i == "Failed:") f += $(i+1); if ($i == "Passed:") p += $(i+1) } }
     END { printf "%d passed, %d failed\n", p, f }' test.log
rm -f test.log
exit $status

#!/bin/sh
# Host setup for running C2BrowserApp under Mono on Linux (run once as root).
# The program starts only when the registry reports .NET Framework 4.7.2 or later:
# HKLM\SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full, value Release (DWORD) >= 461808.
# Mono keeps HKLM under /etc/mono/registry/LocalMachine, one folder per key (lower case),
# the values of a key in values.xml. 528040 is the Release value of .NET Framework 4.8.
set -e
key="/etc/mono/registry/LocalMachine/software/microsoft/net framework setup/ndp/v4/full"
mkdir -p "$key"
cat > "$key/values.xml" <<'XML'
<values>
<value name="Release"
type="int">528040</value>
</values>
XML
echo "registry: Release=528040 written to $key/values.xml"

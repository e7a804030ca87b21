#!/bin/sh
# Writes 015_C2BrowserApp/appconfiguration.bin from setup/appconfiguration.json in the format
# StaticJsonHelper.ReadBinaryFile reads: AES-128-CBC, PKCS7 padding, all-zero key and IV.
cd "$(dirname "$0")/.." || exit 1
openssl enc -aes-128-cbc -K 00000000000000000000000000000000 -iv 00000000000000000000000000000000 \
  -in setup/appconfiguration.json -out 015_C2BrowserApp/appconfiguration.bin

#!/bin/bash
# Builds NorvoBex, copies it (with VendorControls.dll) into this example's bin/, and serves the
# example page on http://127.0.0.1:18083/ and the signature-verify gateway's stand-in
# (stubs/VerifyServer, the CAVerifyURL of web.config) on 18082, until stopped (Ctrl-C).
set -e
cd "$(dirname "$0")"
dotnet build ../NorvoBex.csproj -nologo -v q -clp:ErrorsOnly
mkdir -p bin
cp ../bin/Debug/net48/*.dll bin/
../../stubs/serve.sh ../../stubs/VerifyServer 18082 &
verify=$!
../../stubs/serve.sh . 18083 &
page=$!
trap 'kill -TERM $verify $page 2>/dev/null; wait' EXIT
trap 'exit 0' INT TERM
wait -n

#!/usr/bin/env bash
# Builds every project of the solution, then runs the test project under Mono.
# Ends on the line "N passed, N failed"; exits non-zero when the build or a test fails.
set -eo pipefail
cd "$(dirname "$0")"
dotnet build LeisureSuite.slnx -nologo -v q -clp:ErrorsOnly
cd AccessControl.Tests/bin/Debug
set +e
out=$(MONO_IOMAP=all mono AccessControl.Tests.exe --no-progress 2>&1)
code=$?
set -e
echo "$out"
passed=$(echo "$out" | sed -n 's/^ *succeeded: *\([0-9]*\).*/\1/p' | tail -1)
failed=$(echo "$out" | sed -n 's/^ *failed: *\([0-9]*\).*/\1/p' | tail -1)
echo "${passed:-0} passed, ${failed:-0} failed"
exit $code

#!/bin/bash
# Builds the library and its tests, then runs them under Mono with the console runner that the
# build places beside them (so that Application.StartupPath is the test output folder), in the
# runner's own application domain (so that the entry assembly is the runner, as ShowPluginList needs).
set -e
cd "$(dirname "$0")/.."
export MONO_IOMAP=all
# The public documents folder lies outside the temp folder: files in temp folders are not kept in the
# recent-file list.
export PUBLIC="${PUBLIC:-$PWD/tests/DorriLia.Tests/bin/public}" ALLUSERSPROFILE="${ALLUSERSPROFILE:-$PWD/tests/DorriLia.Tests/bin/public}"
# The temp folder is the run's own, so that the test folders beside the tests lie outside it wherever the
# checkout is.
export TMPDIR="$PWD/tests/DorriLia.Tests/bin/tmp"
mkdir -p "$PUBLIC" "$TMPDIR"
dotnet build tests/DorriLia.Tests -nologo -v q
OUT=tests/DorriLia.Tests/bin/Debug/net48
# The driver check finds the stand-in driver files in the current folder, as the shipped settings say.
cd "$OUT"
mono xunit.console.exe DorriLia.Tests.dll -noshadow -appdomains denied "$@"

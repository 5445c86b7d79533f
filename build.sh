#!/bin/bash
# Builds every part into bin/ (and the stand-ins into bin/stubs/); "./build.sh test" also runs
# all tests.
set -e
cd "$(dirname "$0")"
export MONO_IOMAP=all
dotnet build dalveRa.sln -nologo -v q
mkdir -p bin/stubs
chmod +x bin/stubs/cmd.exe
if [ -f stubs/FK623Attend/fk623attend.c ]; then
    gcc -shared -fPIC -O2 -o bin/libFK623Attend.so stubs/FK623Attend/fk623attend.c
fi
if [ "$1" = "test" ]; then
    runner=$(ls ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe)
    cd bin
    xvfb-run -a mono "$runner" tests.dll -noshadow -parallel none
fi

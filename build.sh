#!/bin/bash
# Builds every part into bin/ (and the stand-ins into bin/stubs/); "./build.sh test" also runs
# all tests.
set -e
cd "$(dirname "$0")"
export MONO_IOMAP=all
dotnet build dalveRa.sln -nologo -v q
mkdir -p bin/stubs
chmod +x bin/stubs/cmd.exe
# The FK623Attend replacement (the Hysoon device SDK), mapped by <dllmap> in the configs.
gcc -shared -fPIC -O2 -o bin/libFK623Attend.so stubs/FK623Attend/fk623attend.c
if [ "$1" = "test" ]; then
    # The runner is copied beside the program and runs the tests in its own AppDomain, with the
    # tests' settings as its config: the program's folder (Application.StartupPath and
    # AppDomain.CurrentDomain.BaseDirectory) is then bin/, as when the program itself starts.
    cp ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.* bin/
    cp bin/tests.dll.config bin/xunit.console.exe.config
    cd bin
    xvfb-run -a mono xunit.console.exe tests.dll -noshadow -parallel none -appdomains denied "${@:2}"
fi

#!/bin/bash
# Starts CyterixCompiler.exe under Mono. First it points the registry value the program reads at
# start (HKCU\Software\DrasaZa\7, dir_mydata) at the data folder that ships beside the exe
# (data/Cyterix/xml: tag mapping and themes). Without a display it runs under xvfb-run.
# Arguments go to the program: a project file (.qmvprj) or "admin".
# MONO_IOMAP=all lets Mono find the backslash paths the program builds (Options > Add land_polygons).
export MONO_IOMAP=all
here="$(cd "$(dirname "$0")" && pwd)"
exe="$here/CyterixCompiler.exe"
[ -f "$exe" ] || exe="$here/bin/Debug/net48/CyterixCompiler.exe"
data="$(dirname "$exe")/data"
csharp -e "Microsoft.Win32.Registry.SetValue(@\"HKEY_CURRENT_USER\\Software\\DrasaZa\\7\", \"dir_mydata\", @\"$data\");" >/dev/null || exit 1
if [ -n "$DISPLAY" ]; then
  exec mono "$exe" "$@"
else
  exec xvfb-run -a -s "-screen 0 1280x1024x24 -noreset" mono "$exe" "$@"
fi

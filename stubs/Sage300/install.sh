#!/bin/sh
# Stand-in for a Sage 300 installation, written from this project's callers: sets up what the code reads of one.
# - HKLM SOFTWARE\[Wow6432Node\]ACCPAC International, Inc.\ACCPAC\Configuration: Programs and SharedData
#   (Mono keeps the registry in its own files), pointing at stubs/Sage300/Programs and stubs/Sage300/SharedData;
# - HKCU Software\ACCPAC INTERNATIONAL, INC.\ACCPAC (window positions are saved under it);
# - Programs/Runtime/accpac.exe, whose file version the code reads as the Sage 300 version; Programs/Veltato.
# Run with MONO_IOMAP=all, as the code joins these paths with backslashes.
set -e
here=$(cd "$(dirname "$0")" && pwd)
mkdir -p "$here/Programs/Runtime" "$here/Programs/Veltato" "$here/SharedData"
tmp=$(mktemp -d)
trap 'rm -rf "$tmp"' EXIT
cat > "$tmp/accpac.cs" <<'CS'
// Stand-in for the Sage 300 desktop program: the code only reads its file version.
[assembly: System.Reflection.AssemblyFileVersion("6.6.0.0")]
static class Accpac { static void Main() { } }
CS
mcs -nologo -out:"$here/Programs/Runtime/accpac.exe" "$tmp/accpac.cs"
cat > "$tmp/registry.cs" <<CS
foreach (string key in new[] { @"SOFTWARE\ACCPAC International, Inc.\ACCPAC\Configuration", @"SOFTWARE\Wow6432Node\ACCPAC International, Inc.\ACCPAC\Configuration" })
{
    var k = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(key);
    k.SetValue("Programs", "$here/Programs");
    k.SetValue("SharedData", "$here/SharedData");
    k.Close();
}
Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"Software\ACCPAC INTERNATIONAL, INC.\ACCPAC").Close();
CS
csharp "$tmp/registry.cs"
echo "Sage 300 stand-in installed: Programs=$here/Programs SharedData=$here/SharedData"

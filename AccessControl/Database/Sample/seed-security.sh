#!/usr/bin/env bash
# SAMPLE: saves the user hardware/hardware and the access application's features and role in the security
# service stand-in (SeedSecurity.cs, built with mcs against 018/019/013 as build.sh or BuildSlot builds them).
# SECURITY_URL: the services' base address (http://127.0.0.1:18090/Services).
set -euo pipefail
cd "$(dirname "$0")/../../.."
bin=Meldaren.Security.Client.Common/bin${BuildSlot:+.$BuildSlot}/Debug
dotnet build Meldaren.Security.Client.Common/*.csproj -nologo -v q -clp:ErrorsOnly >/dev/null
exe=$(mktemp -d)/SeedSecurity.exe
mcs -nologo -r:System.ServiceModel.dll -r:System.Runtime.Serialization.dll -r:"$bin/Meldaren.Leisure.Security.Entities.dll" \
    -r:"$bin/Meldaren.Security.Client.Common.dll" -r:"$bin/Meldaren.Common.Installer.dll" -out:"$exe" AccessControl/Database/Sample/SeedSecurity.cs
MONO_PATH=$bin mono "$exe"

#!/usr/bin/env bash
# Starts the repair kit on Linux: builds it, starts the SQL Server stand-in holding Color Manager's three databases,
# installs the stand-in Color Manager once, then runs the tool under Xvfb.
set -e
cd "$(dirname "$0")"
dotnet build Maintenance.slnx
sql=/usr/share/MSSQL.EVVEVIK
app=src/MaintenanceApp/bin/Debug/net48
mkdir -p $sql
for database in UserData DataStore AMOwnColorBank; do
  if ! grep -qs "^$database	" $sql/catalog.txt; then
    echo "$database data" > $sql/$database.mdf
    printf '%s\tONLINE\t%s\t%s\n' $database $sql/$database.mdf $sql/${database}_log.ldf >> $sql/catalog.txt
  fi
done
pgrep -f SqlServer.exe > /dev/null || { mono stubs/SqlServer/bin/Debug/net48/SqlServer.exe EVVEVIK 10.50.1600.1 & sleep 2; }
if [ ! -e "/opt/pf86/JaltaVan\\JaltaVan CR Color Manager\\shared/launcher.exe" ]; then
  env 'ProgramFiles(x86)=/opt/pf86' mono $app/setup.exe
fi
exec xvfb-run -a -s '-screen 0 1024x768x24' env 'ProgramFiles(x86)=/opt/pf86' mono $app/MaintenanceApp.exe

/*
 * Uninstalls a program by its exact name through WMI. It queries Win32_Product for that name and
 * acts on the first returned entry whose Name matches exactly, calling its Uninstall method. Any
 * exception is caught and recorded in the AppUninstallResult as failure plus the exception text.
 * If nothing matches, the result keeps its defaults: UninstallSuccess false and Message null.
 */
using System;
using System.Management;

namespace Maintenance.Diagnostics.Application
{
    public class AppUninstall
    {
        public AppUninstallResult Uninstall(string programName)
        {
            AppUninstallResult uninstallResult = new AppUninstallResult();
            try
            {
                // Escapes backslashes and single quotes for the quoted WQL string literal, so
                // O'Brien becomes O\'Brien. A null name is queried as an empty string.
                var escapedName = (programName ?? string.Empty).Replace("\\", "\\\\").Replace("'", "\\'");
                var objectSearcher = new ManagementObjectSearcher("SELECT * FROM Win32_Product WHERE Name = '" +escapedName+"'");

                foreach (ManagementObject queryObj in objectSearcher.Get())
                {
                    try
                    {
                        // Skips any returned entry whose Name isn't exactly equal (ordinal,
                        // case-sensitive) to the requested name.
                        if (queryObj["Name"].ToString() != programName) continue;
                        
                        var output = queryObj.InvokeMethod("Uninstall", null);
                        uninstallResult.Message = "Done";
                        // Only a return value of 0 counts as success. Message is "Done" even when
                        // another code is returned.
                        uninstallResult.UninstallSuccess = (Convert.ToInt32(output) == 0);
                        return uninstallResult;
                    }
                    catch (Exception e)
                    {
                        // The error is recorded and the loop moves on, so a later matching entry
                        // can still overwrite this result.
                        uninstallResult.UninstallSuccess = false;
                        uninstallResult.Message = e.ToString();
                    }
                }
            }
            catch (Exception e)
            {
                uninstallResult.UninstallSuccess = false;
                uninstallResult.Message = e.ToString();
            }
            return uninstallResult;
        }
    }
}

/// <summary>
/// Checks whether the current Windows identity is in the built-in Administrator role. Restarts the
/// application's executable with the given arguments and an elevation verb looked up from the
/// string table. Both methods report failure as false instead of throwing.
/// </summary>
internal static class ElevationHelper
{
    public static bool IsRunningAsAdministrator()
    {
        try
        {
            return new System.Security.Principal.WindowsPrincipal(System.Security.Principal.WindowsIdentity.GetCurrent()).IsInRole(System.Security.Principal.WindowsBuiltInRole.Administrator);
        }
        catch (System.UnauthorizedAccessException)
        {
            // An access failure counts as not elevated and is not logged; any other exception is
            // logged first.
            return false;
        }
        catch (System.Exception exception)
        {
            Utils.Common.Logging.LoggerHelper.LogError((object)EmbeddedStringLoader.Lookup(1805351883), EmbeddedStringLoader.Lookup(1805351846), exception, true);
            return false;
        }
    }

    public static bool RelaunchElevated(this System.Windows.Application application, string arguments)
    {
        try
        {
            // Verb only takes effect through the shell, hence UseShellExecute. The process handle
            // is disposed at once, so true means only that the launch started.
            using (System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(BRARIVIA.Docking.Extensions.ResolveExtension.Resolve<Utils.Common.AutomaticUpdater.IApplicationPathsProvider>(application).ExecutableFilePath, arguments)
                {
                    Verb = EmbeddedStringLoader.Lookup(1805351808),
                    UseShellExecute = true,
                    WorkingDirectory = System.Environment.CurrentDirectory
                }))
            {
                return true;
            }
        }
        catch (System.ComponentModel.Win32Exception exception) when (exception.NativeErrorCode == 1223)
        {
            return false;
        }
        catch (System.Exception exception)
        {
            Utils.Common.Logging.LoggerHelper.LogError((object)EmbeddedStringLoader.Lookup(1805351883), EmbeddedStringLoader.Lookup(1805351820), exception, true);
            return false;
        }
    }
}

using System.Security.Principal;
using System.Diagnostics;
using System.ComponentModel;

namespace Evnovio.DealAxis.Client.Processing
{
  public class AdministratorAccess
  {
    /// <summary>
    /// Executes the specified executable as admin.  
    /// Note: This function will throw an exception if there is a problem starting the executable.
    /// </summary>
    /// <param name="p_exePath">
    /// The exe to run as admin. This exe should not already be running.
    /// </param>
    /// <param name="p_args">
    /// Arguements to include when running the exe.
    /// </param>
    public static void RunAsAdministrator(string p_exePath, string p_args)
    {
      try
      {
        ProcessStartInfo processInfo = new ProcessStartInfo(p_exePath);
        // The "runas" verb only works through the shell, so UseShellExecute must stay true for the
        // elevation prompt to appear.
        processInfo.UseShellExecute = true;
        processInfo.Verb = "runas";
        processInfo.Arguments = p_args;

        Process process = new Process();
        process.StartInfo = processInfo;
        process.Start();
      }
      catch (Win32Exception exception)
      {
        // Cancelling UAC dialog throws exception, but we can safely ignore and continue
        if (exception.NativeErrorCode != 1223 && !(exception.Message == "The operation was canceled by the user"))
        {
          throw;
        }
      }
    }
    /// <summary>
    /// Returns true only when the process token holds the Administrators role; under UAC an
    /// unelevated token of an admin account does not hold it.
    /// </summary>
    public static bool UserIsAdministrator()
    {
      WindowsIdentity identity = WindowsIdentity.GetCurrent();
      WindowsPrincipal principal = new WindowsPrincipal(identity);
      return principal.IsInRole(WindowsBuiltInRole.Administrator);
    }
  }
}

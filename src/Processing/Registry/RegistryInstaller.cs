using Microsoft.Win32;
namespace Evnovio.DealAxis.Client.Processing.Registry
{
  /// <summary>
  /// Adds neccessary registry keys for the Dealaxis Client
  /// </summary>
  public static class RegistryInstaller
  {
    private const string DotNetFrameworkKeyName = @"SOFTWARE\MICROSOFT\.NetFramework";
    private const string EnableIeHostingValueName = "EnableIEHosting";

    private const string SystemDefaultTlsVersionsValueName = "SystemDefaultTlsVersions";

    private const string Tls12ClientPath = @"SYSTEM\CurrentControlSet\Control\SecurityProviders\SCHANNEL\Protocols\TLS 1.2\Client";
    private const string DisabledByDefaultValueName = "DisabledByDefault";

    public static void Install()
    {

      // Make sure that the .NET 3.5 hosting task in the Add/Remove Programs icon\component is available.
      // (Hosting ClickOnce Applications in IE with .NET 3.5 SP1 breaks it),
      // hence the need to manually enable hosting of CBOs which 
      // supposedly fixes the problem
      RegistryAccessor.SetValue(RegistryHive.LocalMachine, DotNetFrameworkKeyName, EnableIeHostingValueName, RegistryValueKind.DWord, 1);
      // Lets .NET 2.0/3.5 applications use the protocols the operating system enables by default,
      // such as TLS 1.2.
      RegistryAccessor.SetValue(RegistryHive.LocalMachine, DotNetFrameworkKeyName + @"\v2.0.50727", SystemDefaultTlsVersionsValueName, RegistryValueKind.DWord, 1);
      // Writing to LocalMachine needs administrator rights. A value of 0 allows TLS 1.2 to be used
      // by default by Schannel clients.
      RegistryAccessor.SetValue(RegistryHive.LocalMachine, Tls12ClientPath, DisabledByDefaultValueName, RegistryValueKind.DWord, 0);
    }
    public static void Uninstall()
    {
      // Uninstall does not restore the TLS 1.2 DisabledByDefault value, which stays as Install
      // left it.
      RegistryAccessor.SetValue(RegistryHive.LocalMachine, DotNetFrameworkKeyName, EnableIeHostingValueName, RegistryValueKind.DWord, 0);
      RegistryAccessor.SetValue(RegistryHive.LocalMachine, DotNetFrameworkKeyName + @"\v2.0.50727", SystemDefaultTlsVersionsValueName, RegistryValueKind.DWord, 0);
    }
  }
}

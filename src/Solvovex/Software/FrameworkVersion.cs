using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Management;
using System.Security;
using Microsoft.Win32;


namespace Solvovex.Software {
    /// <summary>
    /// Identifies a version of the .Net Framework
    /// </summary>
    public enum FrameworkVersion { Fx10 = 0, Fx11 = 1, Fx20 = 2, Fx30 = 3, Fx35 = 4, Fx40 = 5, Fx45 = 6 }
}

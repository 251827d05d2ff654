using System;
using System.Windows.Forms;

using Evnovio.DealAxis.Client.Processing;

namespace Evnovio.DealAxis.Client
{
    /// <summary>
    /// Reports a failure to the user as an ERROR report.
    /// </summary>
    public static class ErrorHandler
    {
        /// <summary>
        /// Shows the exception, its inner exceptions and their properties in a report window,
        /// modal over p_owner, or over nothing when it is null.
        /// </summary>
        public static void ReportError(Exception p_exception, IWin32Window p_owner, bool p_standalone)
        {
            using (XmlInfoForm form = new XmlInfoForm(ErrorReader.Read(p_exception), p_standalone, false))
            {
                form.ShowDialog(p_owner);
            }
        }
    }
}

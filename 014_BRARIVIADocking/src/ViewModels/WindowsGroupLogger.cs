/*
 * A logging source for window events, identified by a fixed GUID and a display name.
 */
using System;
using Utils.Common.Logging;

namespace BRARIVIA.Docking.ViewModels;
public class WindowsGroupLogger : BaseLoggerSource
{
    public WindowsGroupLogger()
    {
        LoggerId = new Guid("9aa07a7e-0bb8-436f-b427-46071036c89d");
        LoggerName = "Окна";
    }
}

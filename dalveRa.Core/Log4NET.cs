using System;
using log4net;
using log4net.Config;

namespace dalveRa.Core
{
    /// <summary>
    /// Logs through log4net with the settings of the program's own config file (log4net section).
    /// </summary>
    public static class Log4NET
    {
        static Log4NET()
        {
            XmlConfigurator.Configure();
        }

        public static void Error(object sender, Exception ex)
        {
            LogManager.GetLogger(sender.GetType()).Error(ex.Message, ex);
        }
    }
}

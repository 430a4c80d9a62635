/*
 * Sets up log4net for the entry assembly's repository. InitLog applies an XML config file only if
 * the file exists and does nothing otherwise. InitConsole sends records at or above a given level
 * to standard error as level and message.
 */
using log4net;
using log4net.Appender;
using log4net.Config;
using log4net.Core;
using log4net.Layout;
using System.IO;
using System.Reflection;

namespace Dorrevio.Net.Utility
{
    public static class DorrevioLog
    {
        public static void InitLog(string configFile)
        {
            if (File.Exists(configFile))
            {
                XmlConfigurator.Configure(LogManager.GetRepository(Assembly.GetEntryAssembly()), new FileInfo(configFile));
            }
        }

        public static void InitConsole(Level level)
        {
            var appender = new ConsoleAppender
            {
                Target = ConsoleAppender.ConsoleError,
                Threshold = level,
                Layout = new PatternLayout("%-5level %message%newline")
            };
            // Must run after the properties are set and before the appender is attached, or they
            // don't take effect.
            appender.ActivateOptions();
            BasicConfigurator.Configure(LogManager.GetRepository(Assembly.GetEntryAssembly()), appender);
        }
    }
}

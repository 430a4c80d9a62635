/*
 * Command-line helpers: exit codes for parse errors, per-user config paths, a single-instance lock
 * and a yes/no prompt. ApplicationLock returns an unstarted background thread. That thread holds a
 * named global mutex until _mSingletonRelease is set, and it exits the process if another instance
 * already holds the mutex.
 */
using CommandLine;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;

namespace Dorrevio.Net.Utility
{
    public static class DorrevioUtil
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// volatile so the lock thread sees the flag when another thread sets it.
        /// </summary>
        public static volatile bool _mSingletonRelease;

        public static void ParseError(IEnumerable<Error> errs)
        {
            // Help or version requests exit 0; any other parse error exits 1.
            Environment.Exit(errs.IsHelp() || errs.IsVersion() ? 0 : 1);
        }

        public static string GetAppConfig(string application)
        {
            // For "billing" this gives .config/cbu/billing.yaml under the user's profile folder.
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".config", "cbu", application + ".yaml");
        }

        public static string GetLogConfig(string application)
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".config", "cbu", application + ".log4net.config");
        }

        public static Thread ApplicationLock(string application)
        {
            return new Thread(() =>
            {
                using var mutex = new Mutex(false, @"Global\" + application);
                bool taken;
                try
                {
                    // WaitOne(0) doesn't wait; an abandoned mutex, whose holder ended without
                    // releasing it, still counts as acquired.
                    taken = mutex.WaitOne(0);
                }
                catch (AbandonedMutexException)
                {
                    taken = true;
                }
                if (!taken)
                {
                    log.Fatal($"Another {application} instance is running");
                    Environment.Exit(1);
                }
                while (!_mSingletonRelease)
                {
                    Thread.Sleep(100);
                }
                // Only the owning thread may release the mutex, so the release happens here once
                // polling sees the flag.
                mutex.ReleaseMutex();
            })
            { IsBackground = true };
        }

        public static bool confirm(string prompt)
        {
            Console.Error.Write(prompt + " [y/N] ");
            // End of input gives null, which matches neither answer and counts as no.
            string answer = Console.ReadLine()?.ToLower();
            return answer == "y" || answer == "yes";
        }
    }
}

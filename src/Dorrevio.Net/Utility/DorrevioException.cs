/*
 * Logs an exception at log4net Error level as message, code and severity joined by " | ", e.g.
 * "msg | PROVISIONING_SERVICE_AUTHENTICATION_ERROR | CRITICAL", with the exception attached for
 * rendering.
 */
using System;
using System.Reflection;

namespace Dorrevio.Net.Utility
{
    public enum ERROR_CODE
    {
        PROVISIONING_SERVICE_QUEUE_PROCESSING_ERROR,
        PROVISIONING_SERVICE_AUTHENTICATION_ERROR
    }

    public enum ERROR_SEVERITY
    {
        CRITICAL
    }

    public static class DorrevioException
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        public static void LogException(string message, ERROR_CODE code, ERROR_SEVERITY severity, Exception e)
        {
            log.Error($"{message} | {code} | {severity}", e);
        }
    }
}

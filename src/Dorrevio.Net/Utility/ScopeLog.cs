/*
 * Logs Debug lines on entering and leaving a scope. The constructor names the calling method from
 * the stack, and Dispose logs leaving, so a using block brackets the caller.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Dorrevio.Net.Utility
{
    public class ScopeLog : IDisposable
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);
        private readonly string _mScope;

        /// <summary>
        /// NoInlining keeps this constructor in its own frame, so StackFrame(1) is the caller.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ScopeLog()
        {
            MethodBase method = new StackFrame(1).GetMethod();
            _mScope = $"{method.DeclaringType.Name}.{method.Name}";
            log.Debug("Entering " + _mScope);
        }

        public void Dispose()
        {
            log.Debug("Leaving " + _mScope);
        }
    }
}

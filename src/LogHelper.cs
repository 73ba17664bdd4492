using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using log4net;
using log4net.Core;

namespace Belnelia.Enterprise
{

    public static class LogHelper
    {
        ///<Summary>
        ///Logs "Entering <method>" at the given level, naming the calling method.
        ///Not inlined, so that frame 1 is always the caller.
        ///</Summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Entering(ILog log, Level level)
        {
            log.Logger.Log(typeof(LogHelper), level, "Entering " + new StackFrame(1).GetMethod().Name, null);
        }

        ///<Summary>
        ///Logs "Exiting <method>" at the given level, naming the calling method.
        ///</Summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Exiting(ILog log, Level level)
        {
            log.Logger.Log(typeof(LogHelper), level, "Exiting " + new StackFrame(1).GetMethod().Name, null);
        }
    }
}

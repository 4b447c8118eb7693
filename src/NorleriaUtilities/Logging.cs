using System;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace NorleriaUtilities
{
    /// <summary>
    /// Reports caught exceptions on standard error.
    /// </summary>
    public class Logging
    {
        /// <summary>
        /// Writes one line naming the method that called it, the one that caught the exception.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void LogException()
        {
            MethodBase Caller = new StackFrame(1).GetMethod();
            Console.Error.WriteLine("Error reported by " + Caller.DeclaringType.FullName + "." + Caller.Name);
        }
    }
}

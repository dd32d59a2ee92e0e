/*
 * Debug-only helpers: Trace formats the caller's location and an exception's innermost frame into
 * text, and calls to both methods are compiled away unless DEBUG is defined.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace CalnoRix
{
    public class DebuggingHelper
    {
        [Conditional("DEBUG")]
        public static void Trace(Exception e)
        {
            StackTrace stackTrace = new StackTrace(true);
            // Frame 0 is Trace itself, so frame 1 is the method that called it.
            StackFrame stackFrame = stackTrace.GetFrame(1);
            string msg = string.Format("<TRACE> {0}:{1}:{2}:{3}", Path.GetFileName(stackFrame.GetFileName()), stackFrame.GetMethod(),
                                       stackFrame.GetFileLineNumber(), stackFrame.GetFileColumnNumber());
            

            stackTrace = new StackTrace(e, true);
            // In an exception's trace, frame 0 is where it was thrown; the file name is null
            // without symbol information, hence the "?".
            stackFrame = stackTrace.GetFrame(0);

            string exceptionMessage = string.Format(
                "        {0}:{1}:{2}:{3}:{4}", stackFrame.GetFileName() == null ? "?" : Path.GetFileName(stackFrame.GetFileName()),
                stackFrame.GetMethod(), stackFrame.GetFileLineNumber(),
                stackFrame.GetFileColumnNumber(), e.Message);

        }

        [Conditional("DEBUG")]
        public static void Output(string format, params object[] values)
        {
        }

    }
}

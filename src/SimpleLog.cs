using System;

namespace Utilities
{
    /// <summary>
    /// Last-resort log for failures that have no caller to report to.
    /// </summary>
    public static class SimpleLog
    {
        public static void Log(Exception exception)
        {
            Console.Error.WriteLine(exception);
        }
    }
}

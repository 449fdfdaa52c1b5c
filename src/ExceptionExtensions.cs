/*
 * Exception helpers: one digs the first message out of possibly nested aggregate exceptions; the
 * others run an action and pass any exception to SimpleLog.Log, wrapped in a new exception whose
 * message is the given sentence.
 */
using System;
using System.Collections.Immutable;
using System.Linq;


namespace Utilities
{
    public static class ExceptionExtensions
    {
        public static string FirstMessage(this Exception exception)
        {
            AggregateException agg = exception as AggregateException;
            if (agg != null)
            {
                // Flatten merges nested AggregateExceptions, so the first inner one is a
                // non-aggregate leaf; an aggregate with no inner exceptions falls through to its
                // own Message.
                Exception first = agg.Flatten().InnerExceptions.FirstOrDefault();
                if (first != null)
                {
                    return first.FirstMessage();
                }
            }
            return exception.Message;
        }

        /// <summary>
        /// Runs the action and logs any exception to the SimpleLog under firstSentence, so the
        /// caller continues whatever happens.
        /// </summary>
        public static void LogException(string firstSentence, Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                SimpleLog.Log(new Exception(firstSentence, e));
            }
        }

        public static void LogException(Action action)
        {
            LogException(null, action);
        }
    }
}

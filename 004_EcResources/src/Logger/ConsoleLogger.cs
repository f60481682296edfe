/*
 * Writes each entry that passes the inherited level check to standard error as one line; null
 * entries are dropped silently, without an assertion.
 */
namespace EcResources.Logger
{
    using System;

    public class ConsoleLogger : AbstractLogger
    {
        #region Public Methods

        public override void LogMsg(LogEntry logEntry)
        {
            if (logEntry == null)
            {
                return;
            }

            if (!this.ProcessMessage(logEntry.LogLevel))
            {
                return;
            }

            Console.Error.WriteLine(logEntry.ToString());
        }

        #endregion
    }
}

/*
 * Declares a logging interface with one method for each level from Trace to Fatal, each taking a
 * format string and its arguments; Error and Fatal also accept an exception.
 */
using System;

namespace Dravetix
{
    /// <summary>
    /// 日志接口。
    /// </summary>
    public interface ILogger
    {
        void Trace(string format, params object[] args);
        void Debug(string format, params object[] args);
        void Info(string format, params object[] args);
        void Warn(string format, params object[] args);
        void Error(string format, params object[] args);
        void Error(Exception ex);
        void Fatal(string format, params object[] args);
        void Fatal(Exception ex);
    }
}

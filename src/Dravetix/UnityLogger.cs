/*
 * Writes log messages to the Unity console for one type, after two checks shared by all instances:
 * the message level must be at least the static logLevel, and the type's full name must contain
 * the static typeFilter when that filter is set. Passing messages get a level and type prefix and
 * go to Debug.LogFormat, LogWarningFormat or LogErrorFormat by severity, while the Exception
 * overloads hand the exception straight to LogException.
 */
using System;
using System.Linq;
using UnityEngine;

namespace Dravetix
{
    /// <summary>
    /// Unity的Log输出。
    /// </summary>
    public class UnityLogger : ILogger
    {
        /// <summary>
        /// 日志等级。
        /// 只有在这个日志以上的类的才会被显示
        /// </summary>
        public enum LogLevel
        {
            Trace,
            Debug,
            Info,
            Warn,
            Error,
            Fatal
        }

        /// <summary>
        /// 全局过滤器。低于这个过滤器等级的日志都会被忽略。
        /// </summary>
        private static LogLevel logLevel = LogLevel.Error;

        /// <summary>
        /// Empty means no filtering; otherwise a plain case-sensitive substring test against the
        /// full type name, so a filter of Network matches Dravetix.NetworkMessageHandlers.
        /// </summary>
        private static string typeFilter = string.Empty;

        string typeName;

        public UnityLogger(Type type)
        {
            // FullName includes the namespace, which is what both the filter and the prefix see.
            typeName = type.FullName;
        }

        private bool CheckFilter()
        {
            if (string.IsNullOrEmpty(typeFilter))
                return true;

            if (typeName.Contains(typeFilter))
                return true;

            return false;
        }

        private string UpdateFormatString(LogLevel level, string format)
        {
            // The output looks like "Warn|Dravetix.NetworkMessageHandlers|Replace replace {0}", and
            // the original placeholders stay for LogFormat.
            format = string.Format("{0}|{1}|{2}", level, typeName, format);
            return format;
        }

        /// <summary>
        /// 打印Trace级别类型的日志。
        /// 这是最低级别的日志！
        /// </summary>
        /// <param name="format"></param>
        /// <param name="args"></param>
        public void Trace(string format, params object[] args)
        {
            // Levels compare by enum order, Trace lowest; with the default Error setting this
            // returns here, as do Debug, Info and Warn.
            if (logLevel > LogLevel.Trace)
                return;

            if (!this.CheckFilter())
                return;

            format = UpdateFormatString(LogLevel.Trace, format);
            UnityEngine.Debug.LogFormat(format, args);
        }

        /// <summary>
        /// 打印Debug级别类型的日志。
        /// </summary>
        /// <param name="format"></param>
        /// <param name="args"></param>
        public void Debug(string format, params object[] args)
        {
            if (logLevel > LogLevel.Debug)
                return;

            if (!this.CheckFilter())
                return;

            format = UpdateFormatString(LogLevel.Debug, format);
            UnityEngine.Debug.LogFormat(format, args);
        }

        /// <summary>
        /// 打印Info级别类型的日志。
        /// </summary>
        /// <param name="format"></param>
        /// <param name="args"></param>
        public void Info(string format, params object[] args)
        {
            if (logLevel > LogLevel.Info)
                return;

            if (!this.CheckFilter())
                return;

            format = UpdateFormatString(LogLevel.Info, format);
            UnityEngine.Debug.LogFormat(format, args);
        }

        /// <summary>
        /// 打印Warn级别类型的日志。
        /// </summary>
        /// <param name="format"></param>
        /// <param name="args"></param>
        public void Warn(string format, params object[] args)
        {
            // Warn is the only level routed to LogWarningFormat.
            if (logLevel > LogLevel.Warn) return;

            if (!CheckFilter()) return;

            format = UpdateFormatString(LogLevel.Warn, format);
            UnityEngine.Debug.LogWarningFormat(format, args);
        }

        /// <summary>
        /// 打印Error级别类型的日志。
        /// </summary>
        /// <param name="format"></param>
        /// <param name="args"></param>
        public void Error(string format, params object[] args)
        {
            if (logLevel > LogLevel.Error) return;

            if (!CheckFilter()) return;

            format = UpdateFormatString(LogLevel.Error, format);
            UnityEngine.Debug.LogErrorFormat(format, args);
        }

        public void Error(Exception ex)
        {
            if (logLevel > LogLevel.Error) return;

            if (!this.CheckFilter()) return;

            // Exceptions skip the prefix, so their console entry carries no level or type name.
            UnityEngine.Debug.LogException(ex);
        }

        /// <summary>
        /// 打印Fatal级别类型的日志。
        /// </summary>
        /// <param name="format"></param>
        /// <param name="args"></param>
        public void Fatal(string format, params object[] args)
        {
            // Fatal is the highest level, so this check never returns early; only the filter can
            // drop a Fatal message.
            if (logLevel > LogLevel.Fatal) return;

            if (!CheckFilter()) return;

            format = UpdateFormatString(LogLevel.Fatal, format);
            // Fatal goes to the same error call as Error and differs only in its prefix.
            UnityEngine.Debug.LogErrorFormat(format, args);
        }

        public void Fatal(Exception ex)
        {
            if (logLevel > LogLevel.Fatal) return;

            if (!this.CheckFilter()) return;

            UnityEngine.Debug.LogException(ex);
        }
    }
}

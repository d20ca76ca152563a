/*
 * Static logging facade over two log4net loggers. Warnings, errors and fatal entries always go to
 * the "ErrorAppender" logger, while debug and info entries reach "DebugAppender" only when
 * Config.Instance.EnableDebug is set. Every message is first prefixed by FormatMsg with the
 * assembly version and the last database update version.
 */
using System;
using log4net;
using EVMETOR.Core;

namespace MimeLio
{
    public static class Logger
    {
        public static readonly ILog _errorlogger = LogManager.GetLogger("ErrorAppender");
        public static readonly ILog _debugLogger = LogManager.GetLogger("DebugAppender");

        public static void Warn(string msg, Exception ex = null)
        {
            _errorlogger.Warn(FormatMsg(msg), ex);
        }
        public static void Error(string msg, Exception ex = null)
        {
            _errorlogger.Error(FormatMsg(msg), ex);
        }

        /// <summary>
        /// Exception-first overloads let callers log an exception with no text; the version prefix
        /// is still written.
        /// </summary>
        public static void Error(Exception ex, string msg = "")
        {
            _errorlogger.Error(FormatMsg(msg), ex);
        }
        public static void Fatal(Exception ex, string msg = "")
        {
            _errorlogger.Fatal(FormatMsg(msg), ex);
        }
        public static void Debug(string msg, Exception ex = null)
        {
            if (Config.Instance.EnableDebug)
            {
                _debugLogger.Debug(FormatMsg(msg), ex);
            }
        }
        public static void Info(string msg)
        {
            if (Config.Instance.EnableDebug)
            {
                _debugLogger.Info(FormatMsg(msg));
            }
        }
        private static string FormatMsg(string msg)
        {
            // A null message becomes empty, so only the prefix is logged.
            msg = msg ?? string.Empty;
            var dbVersion = string.Empty;
            // When no update version is known, the database part of the prefix stays empty instead
            // of throwing.
            if (EVMETORContext.LastUpdateVersion != null) dbVersion = EVMETORContext.LastUpdateVersion.ToString();
            msg = $@"程序集版本:{EVMETORContext.AppVersion.ToString()},数据库版本:{dbVersion} {msg}";
            return msg;
        }
    }
}

/*
 * Level-named helpers that tag each log entry with a slot and write a LogItem through the logger.
 * Debug, Info and Fatal pass an empty full message. Warning and Error expand their exception into
 * a full trace text.
 */
using System;

namespace TorreRio.Core.Services.Logging
{
	public static class ILoggerExtensions
	{
		public static void Debug(this ILogger logger, int slot, string log)
		{
			logger.Log(slot, LogLevel.DEBUG, log, "");
		}

		public static void Info(this ILogger logger, int slot, string log)
		{
			logger.Log(slot, LogLevel.INFO, log, "");
		}

		public static void Warning(this ILogger logger, int slot, string msg, Exception ex = null)
		{
			logger.Log(slot, LogLevel.WARNING, msg, ex);
		}

		public static void Error(this ILogger logger, int slot, string msg, Exception ex)
		{
			logger.Log(slot, LogLevel.ERROR, msg, ex);
		}

		public static void Fatal(this ILogger logger, int slot, string msg)
		{
			logger.Log(slot, LogLevel.FATAL, msg, "");
		}

		/// <summary>
		/// A null exception becomes "", which lets Warning be called without an exception.
		/// </summary>
		private static void Log(this ILogger logger, int slot, LogLevel level, string shortMessage, Exception ex)
		{
			string fullMessage = GetFullTrace(ex);
			logger.Log(slot, level, shortMessage, fullMessage);
		}

		private static void Log(this ILogger logger, int slot, LogLevel level, string shortMessage, string fullMessage)
		{
			logger.Write(slot, new LogItem(level, shortMessage, fullMessage));
		}

		/// <summary>
		/// Builds name, message and stack trace for the outer exception. When recursive, it then
		/// follows each inner exception under a "Caused by" banner. A stack trace that is null, as
		/// on an exception that was never thrown, prints as "null".
		/// </summary>
		public static string GetFullTrace(Exception ex, bool recursive = true)
		{
			if (ex == null)
			{
				return "";
			}

			string trace = "";
			trace += "Name: " + ex.GetType().Name + "\n";
			trace += "Message: " + ex.Message + "\n";
			trace += "Stack Trace: " + (ex.StackTrace ?? "null") + "\n";

			if (recursive)
			{
				while (ex.InnerException != null)
				{
					ex = ex.InnerException;
					trace += "\n-------------------- Caused by: --------------------\n";
					trace += "Name: " + ex.GetType().Name + "\n";
					trace += "Message: " + ex.Message + "\n";
					trace += "Stack Trace: " + (ex.StackTrace ?? "null") + "\n";
				}
			}

			return trace;
		}
	}
}

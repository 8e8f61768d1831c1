/*
 * Hands each category its own CategoryLogger over one shared ConsoleLogger. ConsoleLogger drops
 * messages below the static LoggerFactory.Level, reading that level again on every call. It
 * formats a message with its parameters when any are given, and prints it as "[Level] message".
 */
using System;

namespace ObtaNo.Util.Logging
{
	public interface ILogger
	{
		void Info();
		void Info(string message);
		void Info(string message, params object[] paramsList);
		void Debug();
		void Debug(string message);
		void Debug(string message, params object[] paramsList);
		void Warn();
		void Warn(string message);
		void Warn(string message, params object[] paramsList);
		void Error();
		void Error(string message);
		void Error(string message, params object[] paramsList);
	}

	/// <summary>
	/// Gives each category a CategoryLogger over the console logger.
	/// </summary>
	public class LoggerFactory
	{
		/// <summary>
		/// Messages below this level are not written. Debug is the lowest.
		/// </summary>
		public static LogLevel Level = LogLevel.Info;

		/// <summary>
		/// Every logger that GetLogger returns wraps this single instance.
		/// </summary>
		private static ILogger console = new ConsoleLogger();

		public static ILogger GetLogger(string category)
		{
			// Each call builds a new wrapper, so asking twice for the same category gives two
			// separate objects.
			return new CategoryLogger(category, console);
		}
	}

	public enum LogLevel
	{
		/// <summary>
		/// Write filters by comparing these values, so their order, lowest to highest, is the
		/// filtering order.
		/// </summary>
		Debug,
		Info,
		Warn,
		Error
	}

	/// <summary>
	/// Writes each message to the console with its level, formatting it with its parameters.
	/// </summary>
	public class ConsoleLogger : ILogger
	{
		private void Write(LogLevel level, string message, object[] paramsList)
		{
			// With Level at Info, a Debug message is dropped because Debug comes before Info,
			// while Warn and Error are written.
			if (level < LoggerFactory.Level) return;
			// With no parameters the text is used as written, so braces in it are printed as they
			// are and cannot throw.
			if (paramsList != null && paramsList.Length > 0)
			{
				try
				{
					message = string.Format(message, paramsList);
				}
				catch (FormatException)
				{
					// A malformed format keeps the raw text and appends the parameters instead:
					// Warn("Lost {1}", "pad") prints "[Warn] Lost {1} pad".
					message = message + " " + string.Join(", ", paramsList);
				}
			}
			Console.WriteLine("[" + level + "] " + message);
		}

		/// <summary>
		/// The parameterless overloads print only the level prefix, such as "[Info] ".
		/// </summary>
		public void Info() { Write(LogLevel.Info, "", null); }
		public void Info(string message) { Write(LogLevel.Info, message, null); }
		public void Info(string message, params object[] paramsList) { Write(LogLevel.Info, message, paramsList); }
		public void Debug() { Write(LogLevel.Debug, "", null); }
		public void Debug(string message) { Write(LogLevel.Debug, message, null); }
		public void Debug(string message, params object[] paramsList) { Write(LogLevel.Debug, message, paramsList); }
		public void Warn() { Write(LogLevel.Warn, "", null); }
		public void Warn(string message) { Write(LogLevel.Warn, message, null); }
		public void Warn(string message, params object[] paramsList) { Write(LogLevel.Warn, message, paramsList); }
		public void Error() { Write(LogLevel.Error, "", null); }
		public void Error(string message) { Write(LogLevel.Error, message, null); }
		public void Error(string message, params object[] paramsList) { Write(LogLevel.Error, message, paramsList); }
	}
}

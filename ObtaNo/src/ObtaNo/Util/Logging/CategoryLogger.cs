/*
 * Wraps another ILogger and prefixes each message with the category and " : " before passing it to
 * the same level on the wrapped logger. Example: category "Net" and message "up" become "Net :
 * up". Overloads with arguments pass the argument list through as given.
 */
namespace ObtaNo.Util.Logging
{
	public class CategoryLogger : ILogger
	{
		private string category;
		private ILogger logger;

		public CategoryLogger (string category, ILogger logger)
		{
			this.category = category;
			this.logger = logger;
		}

		protected string PrependCategory (string message)
		{
			return category + " : " + message;
		}

		/// <summary>
		/// The overloads without a message log the category followed by " : " and nothing else.
		/// </summary>
		public void Info ()
		{
			logger.Info (PrependCategory (""));
		}

		public void Info (string message)
		{
			logger.Info (PrependCategory (message));
		}

		public void Info (string message, params object[] paramsList)
		{
			logger.Info (PrependCategory (message), paramsList);
		}

		public void Debug ()
		{
			logger.Debug (PrependCategory (""));
		}

		public void Debug (string message)
		{
			logger.Debug (PrependCategory (message));
		}

		public void Debug (string message, params object[] paramsList)
		{
			logger.Debug (PrependCategory (message), paramsList);
		}

		public void Warn ()
		{
			logger.Warn (PrependCategory (""));
		}

		public void Warn (string message)
		{
			logger.Warn (PrependCategory (message));
		}

		public void Warn (string message, params object[] paramsList)
		{
			logger.Warn (PrependCategory (message), paramsList);
		}

		public void Error ()
		{
			logger.Error (PrependCategory (""));
		}

		public void Error (string message)
		{
			logger.Error (PrependCategory (message));
		}

		public void Error (string message, params object[] paramsList)
		{
			logger.Error (PrependCategory (message), paramsList);
		}
		public void Print(string prefix, string message, object [] paramsList)
		{
			
		}
	}
}

using Microsoft.Extensions.Logging;

namespace LoggerManager.Loggers
{
    internal class CustomDebugLogger : CustomLoggerBase
    {
        private readonly string _categoryName;

        public CustomDebugLogger(string categoryName)
        {
            _categoryName = categoryName;
        }

        /// <summary>
        /// Receives the fully formatted line from CustomLoggerBase.Log and writes it to the debug
        /// output.
        /// </summary>
        protected override void DoLog(string log)
        {
            System.Diagnostics.Debug.WriteLine(log, _categoryName);
        }
    }
}

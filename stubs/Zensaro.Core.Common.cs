// Stand-in for the maker's Zensaro.Core.Common library, which no registry serves: the logging
// types that this library calls, and a logger that writes to a text file.
using System;
using System.IO;

namespace Zensaro.Core.Common
{
    public enum Category
    {
        Exception,
        Error
    }

    public enum Severity
    {
        Critical,
        High
    }

    public interface ILogger
    {
        void Write(string message, Category category, Severity severity);
    }

    /// <summary>
    /// Appends each message as one line to the text file named in the constructor.
    /// </summary>
    public class TextLogger : ILogger
    {
        private readonly string logFile;

        public TextLogger(string logFile)
        {
            this.logFile = logFile;
        }

        public void Write(string message, Category category, Severity severity)
        {
            string line = String.Format("{0:u} {1} {2}: {3}{4}", DateTime.Now, category, severity,
                message.Replace(Environment.NewLine, " "), Environment.NewLine);
            File.AppendAllText(logFile, line);
        }
    }
}

/*
 * Appends timestamped entries, in a header line plus message and stack trace, to the error log in
 * the user's application folder.
 */
using System;
using System.IO;

namespace GalreRo.Error
{
    public static class ErrorLogs
    {
        /// <summary>
        /// Appends one entry to the error log file.
        /// </summary>
        public static void WriteErrorLogFile(string operationType, string productType, string productName, string productId, string message, string stackTrace)
        {
            // This does nothing when the folder already exists, so every call can run it before
            // the append.
            Directory.CreateDirectory(Constants.Constants.APP_FOLDER);
            File.AppendAllText(Constants.Constants.ERROR_LOG_FILE,
                $"{DateTime.Now:yyyy-MM-dd HH:mm:ss} | {operationType} | {productType} | {productName} | {productId}{Environment.NewLine}" +
                $"{message}{Environment.NewLine}{stackTrace}{Environment.NewLine}{Environment.NewLine}");
        }
    }
}

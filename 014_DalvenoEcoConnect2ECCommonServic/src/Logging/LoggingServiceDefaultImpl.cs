/*
 * Sets up the process-wide Serilog logger on construction and forwards info, error and exception
 * calls to it. The log goes to a rolling file at the LogFileLocation app setting, or at a fixed
 * path when that setting is missing. When LogToGraylog is true, it also goes to a Graylog server
 * over UDP.
 */
using System;
using System.Configuration;
using Serilog;
using Serilog.Events;
using Serilog.Sinks.Graylog.Core.Transport;
using Serilog.Sinks.Graylog;

namespace Dalveno.EcoConnect2.ECCommonServices.Logging
{
    public class LoggingServiceDefaultImpl : ILoggingService
    {
        /// <summary>
        /// Each construction replaces the static Log.Logger, so creating a second instance
        /// reconfigures logging for the whole process.
        /// </summary>
        public LoggingServiceDefaultImpl()
        {
            Initialize();
        }

        public void LogInfo(string message)
        {
            Log.Information(message);
        }

        public void LogError(string message)
        {
            Log.Error(message);
        }

        public void LogException(Exception ex, string additionalInfo)
        {
            Log.Error(ex, additionalInfo);
        }

        private void Initialize()
        {
            var logLocation = ConfigurationManager.AppSettings["LogFileLocation"] ?? "C:/ECDLogs/ecoconnect.txt";
            // Convert.ToBoolean returns false for a null string, so a missing setting leaves
            // Graylog off. Any value other than true or false throws FormatException out of the
            // constructor.
            var graylog = Convert.ToBoolean(ConfigurationManager.AppSettings["LogToGraylog"]);

            // Files roll at 10,000,000 bytes and at most 10 are kept. shared: true lets several
            // processes write the same file.
            var logger = new LoggerConfiguration()
                .MinimumLevel.Information()
                .WriteTo.File(
                    logLocation,
                    outputTemplate: "[{Level:u3}] {Timestamp:yyyy-MM-dd HH:mm:ss.fff} - {Message:lj}{NewLine}{Exception}",
                    restrictedToMinimumLevel: LogEventLevel.Verbose,
                    fileSizeLimitBytes: 10000000L,
                    shared: true,
                    flushToDiskInterval: null,
                    rollOnFileSizeLimit: true,
                    retainedFileCountLimit: 10);

            if (graylog)
            {
                logger.WriteTo.
                       Graylog(new GraylogSinkOptions()
                {
                    HostnameOrAddress = "log.server.example",
                    Port = 12211,
                    TransportType = TransportType.Udp
                });
            }

            Log.Logger = logger.CreateLogger();
        }
    }
}

/*
 * Defines the logging calls used across the client: an info message, an error message, and an
 * exception with added text.
 */
using System;

namespace Dalveno.EcoConnect2.ECCommonServices.Logging
{
    public interface ILoggingService
    {
        void LogInfo(string message);

        void LogError(string message);

        void LogException(Exception ex, string additionalInfo);
    }
}

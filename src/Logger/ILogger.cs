using System;

namespace Torritix.Services.SupportAssist.Logger
{
    /// <summary>
    /// Writes trace entries for one type.
    /// </summary>
    public interface ILogger
    {
        void Info(string message);

        void Info(string message, Exception exception);

        void Error(string message);

        void Error(string message, Exception exception);
    }
}

// Small replacement for the LogAdapter library (not served here): hands each line on to log4net,
// configured for console output when nothing else has configured it.
using System;
using log4net;
using log4net.Config;

namespace LogAdapter
{
    public interface ILogger
    {
        void Info(string message);
        void Error(string message);
        void Error(string message, Exception exception);
    }

    public static class LogFactory
    {
        public static ILogger GetLogger(Type type)
        {
            var repository = LogManager.GetRepository(type.Assembly);
            if (!repository.Configured)
                BasicConfigurator.Configure(repository);
            return new Logger(LogManager.GetLogger(type));
        }

        private class Logger : ILogger
        {
            private readonly ILog log;

            public Logger(ILog log)
            {
                this.log = log;
            }

            public void Info(string message) { log.Info(message); }
            public void Error(string message) { log.Error(message); }
            public void Error(string message, Exception exception) { log.Error(message, exception); }
        }
    }
}

// Stands in for QCoreApplication and QUrl of the Qt binding: a plain stand-in with no event loop.
using System;

namespace Ralnomex.Qt.Core
{
    public enum DispatchPriority
    {
        Critical
    }

    public static class QCoreApplication
    {
        /// <summary>
        /// There is no main-thread event loop here, so the action runs at once on the caller's
        /// thread.
        /// </summary>
        public static void ExecuteInMainThread(Action action, DispatchPriority priority)
        {
            action();
        }
    }

    public class QUrl
    {
        private readonly string _localFile;

        private QUrl(string localFile)
        {
            _localFile = localFile;
        }

        public static QUrl FromLocalFile(string localFile)
        {
            return new QUrl(localFile);
        }

        public string ToLocalFile()
        {
            return _localFile;
        }
    }
}

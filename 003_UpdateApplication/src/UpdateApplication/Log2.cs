using System;
using System.IO;

namespace AlvorioSoftUpdateServer.Bizlogic
{
    /// <summary>
    /// The updater's log: one timestamped line per call in UpdateLog.txt beside the exe.
    /// </summary>
    public static class Log2
    {
        public static void InsertLog(string msg)
        {
            try
            {
                File.AppendAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UpdateLog.txt"),
                    DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + msg + Environment.NewLine);
            }
            catch
            {
                // Logging never stops the update.
            }
        }
    }
}

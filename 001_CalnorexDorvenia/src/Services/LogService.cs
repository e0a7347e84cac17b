/*
 * Writes timestamped log lines to one text file per device per day under the app data folder, and
 * reports error counts to App Center Analytics. Info, Error and Fatal each build a line from the
 * time, the level, the calling method and the message, then pass it to the single private writer.
 * That writer deletes old files before it appends. Error also sends an analytics event on every
 * call, even when no text and no exception are given. Any failure inside the writer is swallowed,
 * so file problems never reach the caller.
 */
using Microsoft.AppCenter.Analytics;
using Newtonsoft.Json;
using PageUpX.Core.Log;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Xamarin.Essentials;

namespace Calnorex.Dorvenia.Services
{
    public class LogService : IPuxLogger
    {
        public void Debug(string info = null, Exception ex = null, [CallerMemberName]string callingMethod = "", [CallerFilePath] string callerFilePath = "", [CallerLineNumber] int callerLineNumber = -1, params object[] parameters)
        {
            if (!string.IsNullOrEmpty(info))
            {
            }
        }

        public void Info(string info = null, [CallerMemberName]string callingMethod = "", [CallerFilePath] string callerFilePath = "", [CallerLineNumber] int callerLineNumber = -1, params object[] parameters)
        {
            if (!string.IsNullOrEmpty(info))
            {
                // The timestamp has day and month but no year, so a line reads like 05/03 14:20:07
                // : INFO : Load : started. The compiler fills callingMethod with the caller's
                // member name unless the caller passes one explicitly.
                WriteLog(DateTime.Now.ToString("dd/MM HH:mm:ss") + " : INFO : " + callingMethod + " : " + info);
            }
        }

        public void Warning(string info = null, [CallerMemberName]string callingMethod = "", [CallerFilePath] string callerFilePath = "", [CallerLineNumber] int callerLineNumber = -1, params object[] parameters)
        {
        }

        public void Error(string info = "", Exception ex = null, [CallerMemberName]string callingMethod = "", [CallerFilePath] string callerFilePath = "", [CallerLineNumber] int callerLineNumber = -1, params object[] parameters)
        {
            if (!string.IsNullOrEmpty(info))
            {
                WriteLog(DateTime.Now.ToString("dd/MM HH:mm:ss") + " : ERROR : " + callingMethod + " : " + info);
            }

            // An exception adds two more lines, first its message and then its stack trace. These
            // come after the info line when both are given.
            if (ex != null)
            {
                WriteLog(DateTime.Now.ToString("dd/MM HH:mm:ss") + " : ERROR : " + callingMethod + " : " + ex.Message);
                WriteLog(DateTime.Now.ToString("dd/MM HH:mm:ss") + " : ERROR : " + callingMethod + " : " + ex.StackTrace);
            }


            // The event name is the current month and year, so counts are grouped by month. A
            // caller marks an API failure by passing exactly "api" as info, which also writes a
            // log line that reads api.
            if (info == "api")
                Analytics.TrackEvent($"{DateTime.Now:MM/yyyy}", new Dictionary<string, string> { { "EXCEPTIONS", "Total API" } });
            else
                Analytics.TrackEvent($"{DateTime.Now:MM/yyyy}", new Dictionary<string, string> { { "EXCEPTIONS", "Total" } });

        }

        public void Fatal(string info = null, Exception ex = null, [CallerMemberName]string callingMethod = "", [CallerFilePath] string callerFilePath = "", [CallerLineNumber] int callerLineNumber = -1, params object[] parameters)
        {
            if (!string.IsNullOrEmpty(info))
            {
                WriteLog(DateTime.Now.ToString("dd/MM HH:mm:ss") + " : FATAL : " + callingMethod + " : " + info);
            }

            if (ex != null)
            {
                WriteLog(DateTime.Now.ToString("dd/MM HH:mm:ss") + " : FATAL : " + callingMethod + " : " + ex.Message);
                WriteLog(DateTime.Now.ToString("dd/MM HH:mm:ss") + " : FATAL : " + callingMethod + " : " + ex.StackTrace);
            }
        }


        /// <summary>
        /// Each call checks the folder, deletes old files, then appends one line. The file name
        /// carries the date, so a new file starts each day.
        /// </summary>
        private void WriteLog(string log)
        {
            try
            {
                string path = Path.Combine(Xamarin.Essentials.FileSystem.AppDataDirectory, "Logs");

                var dirInfo = new DirectoryInfo(path);

                if (!dirInfo.Exists)
                    Directory.CreateDirectory(path);
                else
                {
                    FileInfo[] files = dirInfo.GetFiles();
                    // A file expires once its creation date plus seven days falls before today. A
                    // file created on the 1st is kept through the 8th and deleted from the 9th.
                    // Deleting only runs when the folder already existed, because a folder created
                    // just now is empty.
                    if (files != null && files.Any(x => x.CreationTime.AddDays(7).Date < DateTime.Now.Date))
                    {
                        // Select is used only for its side effect. ToList forces the enumeration
                        // so that each Delete actually runs.
                        dirInfo.GetFiles().Where(x => x.CreationTime.AddDays(7).Date < DateTime.Now.Date).Select(x =>
                        {
                            File.Delete(x.FullName);
                            return x;
                        }).ToList();
                    }
                }


                // Nothing is written until the InstallationDeviceId preference holds a value, so
                // lines logged before then are dropped.
                if (!string.IsNullOrEmpty(Preferences.Get("InstallationDeviceId", string.Empty)))
                {
                    // The name follows the pattern AppName_DeviceId_yyyyMMdd.txt, which gives one
                    // file per app, device and day.
                    string path2 = Path.Combine(path, AppInfo.Name + "_" + Preferences.Get("InstallationDeviceId", string.Empty) + "_" + DateTime.Now.ToString("yyyyMMdd") + ".txt");

                    // AppendAllText creates the file when it is missing. A plain "\n" separates
                    // lines on every platform.
                    File.AppendAllText(path2, log + "\n");
                }
            }
            catch (Exception)
            {
            }
        }
    }
}

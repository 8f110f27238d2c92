/*
 * Static log store: Log creates the list on first use, builds a Log stamped with its position in
 * the list, appends it and raises OnLog. Logs returns null until the first entry is added.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Evdarel;
using System;

namespace Evdarel
{
    public static class LogManager
    {
        public static Action<Log> OnLog;

        private static List<Log> logs;

        public static List<Log> Logs { get { return logs; } }

        public static void Log(string Title, string Content, Log.LogEnum LogType)
        {
            if (logs == null)
            {
                logs = new List<Log>();
            }

            // orderID is the count before adding, so the first entry gets 0 and the third gets 2,
            // matching each entry's index.
            Log myLog = new Log(Title, Content, LogType, logs.Count);
            logs.Add(myLog);

            // Listeners only hear about entries added after they subscribe; earlier ones stay in
            // Logs.
            if (OnLog != null)
            {
                OnLog(myLog);
            }
        }
    }


    public class Log
    {
        public enum LogEnum
        {
            MESSAGE =0,
            DIALOGUE,
            SECRET,
            HINT,
            META_INFO,
            OTHER
        }

        public int orderID;
        public string Title;
        public string Content;
        public LogEnum LogType;

        public Log(string _Title, string _Content, LogEnum _LogType, int _logID)
        {
            orderID = _logID;
            Title = _Title;
            Content = _Content;
            LogType = _LogType;
        }
    }
}

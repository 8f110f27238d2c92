using UnityEngine;
using System;
using System.IO;
using System.Text;

namespace Utils.Metrics
{
    /// <summary>
    /// Keeps one instance per application that appends start, quit, session, low-FPS and error rows
    /// to Metrics.csv under Application.persistentDataPath.
    /// </summary>
    public class Metrics : MonoBehaviour
    {
        /// <summary>
        /// the singleton instance of the metrics class
        /// </summary>
        private static Metrics instance = null;
        /// <summary>
        /// If no Metrics exists yet, a new GameObject is created with the component attached. Its
        /// Awake runs on creation, so the file is opened before the instance is returned.
        /// </summary>
        public static Metrics Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<Metrics>();
                    if (instance == null)
                    {
                        instance = new GameObject("Metrics", new Type[] { typeof(Utils.Metrics.Metrics) }).GetComponent<Utils.Metrics.Metrics>();
                    }
                }

                return instance;
            }
        }

        /// <summary>
        /// the time this mono was first initialized
        /// </summary>
        public DateTime SessionStartTime { get; private set; }

        /// <summary>
        /// the time this session ended
        /// </summary>
        public DateTime SessionEndTime { get; private set; }

        /// <summary>
        /// the actual datastream
        /// </summary>
        private StreamWriter stream;

        /// <summary>
        /// the time until fps is updated
        /// </summary>
        private float timeUntilFPSUpdate = 0;

        /// <summary>
        /// the last frame count that was captured
        /// </summary>
        private int lastFrameCount = 0;

        /// <summary>
        /// the last time that the fps was calculated at
        /// </summary>
        private float lastTime = 0;

        /// <summary>
        /// the fps of the last frame
        /// </summary>
        public int FPS { get; private set; }

        /// <summary>
        /// whether low fps values should be logged into the .csv file
        /// </summary>
        [Tooltip("")]
        public bool LogFPS = true;

        /// <summary>
        /// the argument for lowest fps before logging the low fps into the .csv file
        /// </summary>
        [Tooltip("")]
        public int LogIfFPSUnder = 30;

        /// <summary>
        /// the time that has to pass before the fps value is updated
        /// </summary>
        [Tooltip("")]
        public float FPSUpdateIntervall = 0.5f;

        /// <summary>
        /// Only the first instance opens the file and subscribes to log messages. Any later one
        /// destroys its GameObject and returns before touching the stream.
        /// </summary>
        private void Awake()
        {
            if (instance == null)
            {
                instance = this;
            }
            else
            {
                if (this != instance)
                {
                    Destroy(this.gameObject);
                }
                return;
            }

            SessionStartTime = DateTime.Now;
            // The stream is owned by the singleton and closed only in its OnDestroy.
            stream = new StreamWriter(File.Open(Application.persistentDataPath + "/Metrics.csv", FileMode.Append));
            WriteData(new Data("Application started"));

            Application.logMessageReceived += HandleLogMessages;
        }

        private void Start()
        {
            // Starting at zero forces an FPS calculation on the first Update, measured from the
            // frame count and time taken here.
            timeUntilFPSUpdate = 0;
            lastFrameCount = Time.frameCount;
            lastTime = Time.realtimeSinceStartup;
        }

        private void Update()
        {
            timeUntilFPSUpdate -= Time.deltaTime;
            if (timeUntilFPSUpdate <= 0)
            {
                timeUntilFPSUpdate = FPSUpdateIntervall;
                // Averages over the whole interval rather than a single frame. For example, 30
                // frames over 0.5 s of real time gives an FPS of 60.
                FPS = Mathf.RoundToInt((Time.frameCount - lastFrameCount) / (Time.realtimeSinceStartup - lastTime));
                lastFrameCount = Time.frameCount;
                lastTime = Time.realtimeSinceStartup;

                // Skips readings until realtimeSinceStartup reaches 1 + FPSUpdateIntervall, which
                // is 1.5 s at the default 0.5. Startup frames are therefore not logged as drops.
                if (LogFPS && Time.realtimeSinceStartup >= 1 + FPSUpdateIntervall && FPS < LogIfFPSUnder)
                {
                    WriteData(new Data("FPS Value is under " + LogIfFPSUnder.ToString(), "FPS: " + FPS));
                }
            }
        }

        private void OnDestroy()
        {
            // Duplicates never opened a stream, so only the singleton writes the quit row and
            // closes the file.
            if (this != instance)
            {
                return;
            }

            WriteData(new Data("Application quit"));
            Application.logMessageReceived -= HandleLogMessages;
            stream.Close();
            stream.Dispose();
        }

        /// <summary>
        /// Only exceptions and errors are written. Logs, warnings and asserts are ignored.
        /// </summary>
        private void HandleLogMessages(string condition, string stackTrace, LogType logType)
        {
            if (logType == LogType.Exception)
            {
                WriteData(new Data("Exception occured!", condition, stackTrace));
            }
            if (logType == LogType.Error)
            {
                WriteData(new Data("Error occured!", condition, stackTrace));
            }
        }

        /// <summary>
        /// One CSV row: date, time, message, then any number of extra values, each as its own cell.
        /// </summary>
        private class Data
        {
            public DateTime MessageTime;
            public string Message;
            public string[] Values;

            public Data(DateTime time, string message, params string[] values)
            {
                this.MessageTime = time;
                this.Message = message;
                this.Values = values;
            }

            /// <summary>
            /// Stamps the row with the moment it was created, not when it is written.
            /// </summary>
            public Data(string message, params string[] values) : this(DateTime.Now, message, values) { }

            /// <summary>
            /// returns this object as a string prepared to be put into a .csv, including a line break after the last character
            /// </summary>
            /// <returns>a .csv valid string</returns>
            public string ToCSVRow()
            {
                // Date and time parts are not zero-padded. For example, 9 h 5 min 3 s 7 ms becomes
                // "9:5:3.7".
                string row = ToCSVCell(MessageTime.Year.ToString() + "-" + MessageTime.Month.ToString() + "-" + MessageTime.Day.ToString());
                row += "," + ToCSVCell(MessageTime.Hour.ToString() + ":" + MessageTime.Minute.ToString() + ":" + MessageTime.Second.ToString() + "." + MessageTime.Millisecond.ToString());
                row += "," + ToCSVCell(Message);
                // With no extra values, params gives an empty array, so the row has only three
                // cells.
                foreach (string str in Values)
                {
                    row += "," + ToCSVCell(str);
                }
                row += "\n";
                return row;
            }

            /// <summary>
            /// Takes a value and parses it so it works in CSV exports.
            /// </summary>
            /// <param name="data">a string to parse into a csv cell valid value</param>
            /// <returns>a .csv valid string</returns>
            private static string ToCSVCell(string data)
            {
                // A cell is quoted only when it contains a comma, quote, CR or LF. Otherwise these
                // would split the row or the cell.
                bool mustQuote = (data.Contains(",") || data.Contains("\"") || data.Contains("\r") || data.Contains("\n"));
                if (mustQuote)
                {
                    StringBuilder sb = new StringBuilder();
                    sb.Append("\"");
                    foreach (char nextChar in data)
                    {
                        sb.Append(nextChar);
                        // Embedded quotes are doubled. For example, a"b becomes "a""b".
                        if (nextChar == '"')
                            sb.Append("\"");
                    }
                    sb.Append("\"");

                    return sb.ToString();
                }

                return data;
            }
        }

        /// <summary>
        /// Writes data into the csv file
        /// </summary>
        /// <param name="data">the data that should be written</param>
        private void WriteData(Data data)
        {
            stream.Write(data.ToCSVRow());
        }

        /// <summary>
        /// Writes data into the csv file
        /// </summary>
        /// <param name="message">a message as headline before the values</param>
        /// <param name="values">the values that should be logged as csv</param>
        public void Write(string message, params string[] values)
        {
            WriteData(new Data(message, values));
        }

        /// <summary>
        /// starts a session, which is helpful for calculating time elapsed since application started or UI was opened, etc
        /// </summary>
        public void StartSession()
        {
            SessionStartTime = DateTime.Now;
            WriteData(new Data("Session started"));
        }

        public void ClearData()
        {
        }

        /// <summary>
        /// ends the session
        /// </summary>
        public void EndSession()
        {
            SessionEndTime = DateTime.Now;
            // If StartSession was never called, the duration is measured from when the singleton's
            // Awake ran. TimeSpan.ToString gives hh:mm:ss plus any fraction, such as
            // "00:01:30.5000000".
            TimeSpan ts = SessionEndTime - SessionStartTime;
            WriteData(new Data("Session ended", "Duration: " + ts.ToString()));
        }
    }
}

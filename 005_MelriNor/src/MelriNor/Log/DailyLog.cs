/*
 * Log writer whose file names carry the UTC date: GenerateFileName joins the directory, adding a
 * separator only when it is missing, with name_, a two-digit year since 2000, month, day and .log.
 * The constructor sets the inherited fileName once, while Write builds a name per call from the
 * stored path and the given log name, and writes only when its level is at most the instance
 * debugMode.
 */
using System.IO;

namespace MelriNor.Log {
    public class DailyLog : Log {
        public DailyLog(string name, string path) : this(name, path, 1) { }

        public string path = "";
        public string name = "";

        public DailyLog(string name, string path, int debugMode)
            : base() {
            this.path = path;
            this.name = name;
            this.debugMode = debugMode;
            fileName = GenerateFileName(path, name);
        }

        static private string GenerateFileName(string p, string n) {
            return p + (p.EndsWith(Path.DirectorySeparatorChar.ToString(), System.StringComparison.OrdinalIgnoreCase) ? "" : Path.DirectorySeparatorChar.ToString()) +
                n + "_" +
                (System.DateTime.UtcNow.Year - 2000).ToString("d2") +
                System.DateTime.UtcNow.Month.ToString("d2") +
                System.DateTime.UtcNow.Day.ToString("d2") +
                ".log";
        }

        public void Write(string logFileName, string line) {
            Write(logFileName, line, 1);
        }

        public void Write(string logFileName, string line, int debugMode) {
            if (debugMode <= this.debugMode) {
                WriteLine(GenerateFileName(path, logFileName), line);
            }
        }
    }
}

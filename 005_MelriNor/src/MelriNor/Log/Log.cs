/*
 * Appends timestamped lines to a text file and filters them by a debug level. Writers share a
 * named system mutex built from the file name, so they take turns on the same file even across
 * processes. Write drops lines above debugMode or when there is no file name, and WriteLine waits
 * up to one second for the mutex. WriteLog opens the file for appending, adds a header row if the
 * file is new, and stamps each line with UTC time. Dispose closes the mutex. The static
 * WriteLogDirect writes without any locking.
 */
namespace MelriNor.Log
{
    using System;
    using System.Threading;

    public class Log : IDisposable
    {
#region Members
        public string fileName = "";
        /// <summary>
        /// Highest level that is written. With the default of 1, a call to Write(line, 2) is
        /// dropped.
        /// </summary>
        public int debugMode = 1;
        protected Mutex mutex;
        /// <summary>
        /// Written once, prefixed with "date/time\t", only when the file does not exist before a
        /// write.
        /// </summary>
        public string Header;
#endregion

#region Constructors
        public Log()
            : this("", 1)
        {
        }

        ~Log()
        {
            Dispose(false);
        }
        public Log(string fileName)
            : this(fileName, 1)
        {
        }

        public Log(string fileName, int debugMode)
        {
            // create a mutex for our use. Name agreed upon with other clients
            mutex = new Mutex(false, "dgplus2.logfile." + fileName);

            this.fileName = fileName;
            this.debugMode = debugMode;
        }
#endregion

#region Methods
        public void Write(string line)
        {
            Write(line, 1);
        }

        public void Write(string line, int debug)
        {
            if (debug > debugMode)
                return;
            if (fileName.Length == 0)
                return;
            WriteLine(fileName, line);
        }

        protected void WriteLine(string fileName, string text)
        {
            // wait for our turn
            try
            {
                // If the mutex is not acquired within 1000 ms, the line is dropped without an
                // error.
                if (mutex.WaitOne(1000, false))
                {
                    // my turn, thanks

                    try
                    {
                        // write the logline
                        WriteLog(fileName, text);
                    }
                    catch (Exception)
                    {
                    }
                    finally
                    {
                        // release our locks
                        if (mutex != null)
                            mutex.ReleaseMutex();
                    }

                }
                else
                {
                    // failed to get the lock so don't write log
                }

            }
            // Previous thread didn't relase mutex, this thread got hold of it's released lock.
            catch (AbandonedMutexException)
            {
                // release our locks
                if (mutex != null)
                    mutex.ReleaseMutex();
            }
        }
        /// <summary>
        /// Each UTC component is zero-padded, so lines begin "yyyy-MM-dd HH:mm:ss.fff:" and a tab,
        /// which matches the header's first column.
        /// </summary>
        private void WriteLog(string fileName, string text)
        {
            bool fileExists = System.IO.File.Exists(fileName);
            using (System.IO.StreamWriter sw = new System.IO.StreamWriter(fileName, true))
            {
                if (!fileExists && Header!=null && Header.Length>0)
                {
                    sw.WriteLine("date/time\t" + Header);
                }
                sw.WriteLine(System.DateTime.UtcNow.Year.ToString("d4") + "-"
                + System.DateTime.UtcNow.Month.ToString("d2") + "-"
                + System.DateTime.UtcNow.Day.ToString("d2") + " "
                + System.DateTime.UtcNow.Hour.ToString("d2") + ":"
                + System.DateTime.UtcNow.Minute.ToString("d2") + ":"
                + System.DateTime.UtcNow.Second.ToString("d2") + "."
                + System.DateTime.UtcNow.Millisecond.ToString("d3") + ":\t"
                + text);
                sw.Flush();
                sw.Close();
            }
        }

        /// <summary>
        /// Static and without the mutex or header. Calls to it are not coordinated with instance
        /// writers.
        /// </summary>
        public static void WriteLogDirect(string fileName, string text)
        {
            bool fileExists = System.IO.File.Exists(fileName);
            using (System.IO.StreamWriter sw = new System.IO.StreamWriter(fileName, true))
            {
                sw.WriteLine(System.DateTime.UtcNow.Year.ToString("d4") + "-"
                + System.DateTime.UtcNow.Month.ToString("d2") + "-"
                + System.DateTime.UtcNow.Day.ToString("d2") + " "
                + System.DateTime.UtcNow.Hour.ToString("d2") + ":"
                + System.DateTime.UtcNow.Minute.ToString("d2") + ":"
                + System.DateTime.UtcNow.Second.ToString("d2") + "."
                + System.DateTime.UtcNow.Millisecond.ToString("d3") + ":\t"
                + text);
                sw.Flush();
                sw.Close();
            }
        }

#region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

#endregion

        protected virtual void Dispose(bool disposing)
        {
            // The mutex is closed only on an explicit Dispose. The finalizer path releases
            // nothing.
            if (disposing)
            {
                if (mutex != null)
                    this.mutex.Close();
            }
        }
#endregion

    }
}

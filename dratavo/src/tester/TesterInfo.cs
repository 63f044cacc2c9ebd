/*
 * Tracks one running test: its process, iteration counters, error and exception counts and worker
 * thread, plus a log file for that run. The display properties format these counters as text.
 * LogEvent appends one tab-separated line per StatusUpdate to a file named from StartDateTime,
 * test number, name and description. Setting StartDateTime clears the cached name so LogFileName
 * is recomputed.
 */
using System;
using System.IO;
using System.Threading;

namespace dratavo.tester {
	/// <summary>
	/// Summary description for TesterInfo.
	/// </summary>
	public class TesterInfo {
		DateTime _startDateTime = DateTime.MinValue;
		StreamWriter _streamWriter = null;
		bool _streamWriterOpen = false;
		string _logFileName = string.Empty;
		
		public ITesterProcess TesterProcess;
		public int Iterations = 0;
		public int CurrentIteration = 0;
		public int ErrorCount = 0;
		public int ExceptionCount = 0;
		public Thread TestThread = null;

		public TesterInfo() {
		}

		public string IterationsDisplay {
			get {
				// Int32.MaxValue marks an unlimited run.
				if (Iterations == System.Int32.MaxValue) {
					return "Infinite";
				}
				return Iterations.ToString("n0");
			}
		}
		
		public string CurrentIterationDisplay {
			get {
				return CurrentIteration.ToString("n0");
			}
		}
		
		public string ErrorCountDisplay {
			get {
				return ErrorCount.ToString("n0");
			}
		}
		
		public string ExceptionCountDisplay {
			get {
				return ExceptionCount.ToString("n0");
			}
		}

		/// <summary>
		/// Computed once and cached. TesterProcess must be a TesterProcessBase or the cast throws.
		/// Test 3 named "A/B" with description "x:y" gives the start time as yyyyMMdd-HHmmss
		/// followed by "_3_A B_x y.log".
		/// </summary>
		public string LogFileName {
			get {
				if (_logFileName == string.Empty) {
					string escTestName = RemoveIllegalChars(this.TesterProcess.Name);
					string escTestDescription = RemoveIllegalChars(this.TesterProcess.Description);
					_logFileName = _startDateTime.ToString("yyyyMMdd-HHmmss") + "_" + ((TesterProcessBase) this.TesterProcess).TestNo + "_" + escTestName + "_" + escTestDescription + ".log";
				}

				return _logFileName;
			}
		}

		public DateTime StartDateTime {
			get {
				return _startDateTime;
			}
			set {
				_startDateTime = value;
				_logFileName = string.Empty;
			}
		}

		public bool TestDone {
			get {
				// True only when every iteration has been counted and the process's last raised
				// event was a Test OnEnd.
				return CurrentIteration == Iterations && this.TesterProcess.IterationDone;
			}
		}
		
		private string RemoveIllegalChars(string str) {
			str = str.Replace('\\', ' ');
			str = str.Replace('/', ' ');
			str = str.Replace(':', ' ');
			str = str.Replace('*', ' ');
			str = str.Replace('?', ' ');
			str = str.Replace('"', ' ');
			str = str.Replace('<', ' ');
			str = str.Replace('>', ' ');
			str = str.Replace('|', ' ');
			return str;
		}

		/// <summary>
		/// Opens the file on the first call only, and later calls append to that file whatever
		/// logFolder is. Each line holds time, total iterations, current iteration, task id,
		/// operation, sub-task, phase and message, separated by tabs, and is flushed immediately.
		/// </summary>
		public void LogEvent(string logFolder, StatusUpdate statusUpdate) {
			char separator = '\t';
			if (_streamWriter == null) {
				_streamWriter = File.CreateText(logFolder + System.IO.Path.DirectorySeparatorChar + LogFileName);
				_streamWriterOpen = true;
			}

			string str = statusUpdate.Time.ToString("HH:mm:ss:fff") + separator + IterationsDisplay + separator + CurrentIterationDisplay + separator + System.Enum.GetName(typeof(TaskId), statusUpdate.TaskId) + separator + System.Enum.GetName(typeof(TaskOp), statusUpdate.TaskOp) + separator + statusUpdate.SubTask + separator + System.Enum.GetName(typeof(EventPhase), statusUpdate.EventPhase) + separator + statusUpdate.Message;
			_streamWriter.WriteLine(str);
			_streamWriter.Flush();
 		}

		public void CloseLogFile() {
			// The flag makes a repeated call skip Close.
			if (_streamWriter != null && _streamWriterOpen) {
				_streamWriter.Close();
				_streamWriterOpen = false;
			}
		}

	}
}

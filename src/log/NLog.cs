/*
 * A process-wide asynchronous logger. Callers put Msg entries on a static queue under a lock, and
 * one background thread, started by the private constructor, takes them off. It either appends
 * each entry to a rolling log file or, for DxUP entries, inserts a DxSendUp row. The file name is
 * recomputed when the split mode's time boundary passes, or in Sizely mode when the tracked size
 * passes MaxFileSize megabytes. Old files are pruned both when a name is computed and when a file
 * is closed. Dispose clears _state, so the worker closes the file once the queue is empty.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.IO;
using System.Text;
using System.Diagnostics;
using System.Web;

namespace SelveZa.log
{
	/// <summary>
	/// μ¥Àýƒ£ Ω ˙≥…–¥»’÷æ¿‡ »’÷æπ‹¿Ì
	/// </summary>
	
    public class NLog : IDisposable
    {
		/// <summary>
		/// »’÷æŒƒº˛œ¬µƒƒø¬º
		/// </summary>
		public string  _logDirectory;
        /// <summary>
        /// €˘”–«„«Û
        /// </summary>
        private static Queue<Msg> _msgs;
        /// <summary>
        /// º«¬ºœ¬µ±«∞µƒ∑÷Œˆ«Î«Û
        /// </summary>
        private bool _state;
		/// <summary>
		/// πÈµµ±ÌœÓ
		/// </summary>
		private LogFileSplit _logFileSplit = LogFileSplit.Hour;

		/// <summary>
		/// ∑÷Œˆ¿‡–Õ
		/// </summary>
        private MsgLevel _currentLogLevel = MsgLevel.Error;

		/// <summary>
		/// µ±«∞π§◊˜ÃÊøÕ
		/// </summary>
		private string _currentFileName = "1.log";

		/// <summary>
		/// Œƒº˛œ¬µ±«∞µƒ»’÷æÀ˘”⁄µƒœµÕ≥œÓ£¨±»»ÁIIS   ƒ⁄≥Ã◊ ‘¥Œ™£∫1
		/// </summary>
		private string _fileNamePrefix = Process.GetCurrentProcess().Id + "_";

		/// <summary>
		/// ¿˙ ∑œ˚œ¢µƒ¬∑æ∂
		/// </summary>
		private StreamWriter _writer;

        /// <summary>
        /// ¿˙ ∑œ˚œ¢µƒ¬∑æ∂
        /// </summary>
        private DateTime _CurrentFileTimeSign = new DateTime();

        /// <summary>
        /// ±‰¡ø
        /// </summary>
        private static NLog _instance = null;

        /// <summary>
        /// Used only when creating the singleton; the queue itself is locked on _msgs.
        /// </summary>
        private static readonly object _synObject = new object();

        /// <summary>
        /// œÓƒø√˚≥∆
        /// </summary>
        public static NLog Instance
        {
            get
            {
                // Checked again inside the lock, so two threads racing past the first test create
                // only one instance.
                if (null == _instance)
                {
                    lock (_synObject)
                    {
                        if (null == _instance)
                        {
                            _instance = new NLog();
                        }
                    }
                }
                return _instance;
            }
        }
		/// <summary>
		/// »’÷æŒƒº˛œ¬µƒƒø¬º
		/// </summary>
		public string LogDirectory
		{
			set
			{
				_logDirectory = value;
			}
			get
			{
				return _logDirectory;
			}
		}


		/// <summary>
		/// πÈµµ±Ì≤Ÿ◊˜Œƒº˛µƒ —˘“˝
		/// </summary>
		public LogFileSplit logFileSplit
		{
			get
			{
				return _logFileSplit;
			}
			set
			{
				_logFileSplit = value;
			}
		}

		/// <summary>
		/// µ±«∞¿∏∫Õ∑÷Œˆ¿‡–ÕµƒºÏ≤‚
		/// </summary>
		public MsgLevel CurrentMsgType
		{
			get
			{
				return _currentLogLevel;
			}
			set
			{
				_currentLogLevel = value;
			}
		}
		/// <summary>
		///  ¿˙ ∑œ˚œ¢µƒ¬∑æ∂œ¬µƒ»’÷æŒƒº˛µƒ«∞◊∫£¨±»»ÁIIS   ƒ⁄≥Ã◊ ‘¥Œ™£∫1
		/// </summary>
		public string FileNamePrefix
		{
			get
			{
				return _fileNamePrefix;
			}
			set
			{
				_fileNamePrefix = value;
			}
		}

		/// <summary>
		///  Œƒº˛»’÷æµƒ◊Ó¥Û¥Û–°
		/// </summary>
        public int MaxFileSize
        {
            get
            {
                return _maxFileSize;
            }
            set
            {
                _maxFileSize = value;
            }
        }

        /// <summary>
        /// Œƒº˛◊Ó¥Û
        /// </summary>
        private int _maxFileSize = 2;
        /// <summary>
        /// Numbers Sizely files: each new file takes the next value, giving 1.log, then 2.log.
        /// </summary>
        private int _fileSymbol = 0;
		/// <summary>
		/// Bytes counted for the current file. It starts from the existing file length when a file
		/// is reused and grows with each entry.
		/// </summary>
		private long _fileSize = 0;
        /// <summary>
        /// »’÷æº«¬ºœµı
        /// </summary>
        private SelveZa.db.OrmDao dao = null;
		/// <summary>
		/// ¿˙ ∑œ˚œ¢ππ‘Ï∑Ω∑®   «œﬂ≥Ã∆Ù∂Ø‘Ÿ»’÷æ«¯
		/// </summary>
		private NLog()
		{
			// _msgs is static, so the directory setup and the worker thread run only if no queue
			// exists yet.
			if (_msgs == null)
			{
                // The log directory is built from the application base path. For example, a base
                // of "D:\site\bin\" gives "D:\log\_site_bin_\"; a path without a drive letter
                // (Mono on Linux) gives the "log" folder under the application base.
                string dir = AppDomain.CurrentDomain.BaseDirectory;
                string[] dirs = dir.Split(':');
                dir = dirs.Length > 1 ? dirs[1].Replace("\\", "_").Replace("/", "_") : Path.Combine(dir, "log");
                _logDirectory = dirs.Length > 1 ? dirs[0] + ":\\log\\" + dir : dir;
                if (!Directory.Exists(_logDirectory))
                {
                    Directory.CreateDirectory(_logDirectory);
                }
                // The trailing separator is needed because FileOpen joins the directory and the
                // file name by plain concatenation.
                _logDirectory = _logDirectory + "\\";
				GetCurrentFilename();
				_state = true;
				_msgs = new Queue<Msg>();
				// A background thread does not keep the process alive on exit.
				Thread logRun = new Thread(work);
				logRun.IsBackground = true;
				logRun.Start();
			}
		}
        private void CurrentDomain_DomainUnload(object sender, EventArgs e)
        {
            Instance.Dispose();
        }
		/// <summary>
		/// ¿˙ ∑œ˚œ¢π§◊˜œﬂ≥Ã
		/// </summary>
		private void work()
		{
			while (true)
			{
				//π§◊˜√Ê¡ø
				if (_msgs.Count > 0)
				{
					Msg msg = null;
					// The item is handled while the queue lock is held. Callers adding entries
					// wait until its file write, Dx send or database insert has finished.
					lock (_msgs)
					{
                        msg = _msgs.Dequeue();
                        if (msg != null && msg.type == MsgLevel.DxUP)
                        {
                            try
                            {
                                SelveZa.valdevel.orm.DxSendUp up = new SelveZa.valdevel.orm.DxSendUp();
                                // text holds "classname,dbconn" as built by DxUpWrite: part 0 is
                                // the class name and part 1 the connection.
                                up.DbConn = msg.text.Split(',')[1];
                                up.UClassName = msg.text.Split(',')[0];
                                up.tel = msg.Tel;
                                up.UParam = msg.Temp;
                                up.Status = 1;
                                up.sendDate = DateTime.Now;
                                // OrgCode was stored as text, so a non-numeric value throws here
                                // and ends in the catch below.
                                up.OrgCode = int.Parse(msg.OrgCode);
                                // The DbDefault connection is opened on first use and kept until
                                // Dispose.
                                if (dao == null) dao = new SelveZa.db.OrmDao("DbDefault");
                                dao.Add(up);
                            }
                            catch (Exception ex)
                            {
                                // A failed record goes to the console, like a failed file write,
                                // and the worker goes on with the queue.
                                Console.Out.Write(ex);
                            }
                        }
                        else if (msg != null)
                        {
                            FileWrite(msg);
                        }
					}
				}
				else
				{
					// An empty queue is polled every 5 ms. Once Dispose clears _state, the open
					// file is closed first.
					if (_state)
					{ Thread.Sleep(5); }
					else
					{
						// After the first close, later polls find _writer null and do nothing.
						FileClose();
						Thread.Sleep(5);
					}
				}
			}
		}

		/// <summary>
		/// ªÒ»°µ±«∞π§◊˜Œƒº˛µƒŒƒº˛√˚
		/// </summary>
		private void GetCurrentFilename()
		{
			DateTime time = System.DateTime.Now;
			string str = "";
			switch (_logFileSplit)
			{
				case LogFileSplit.Hour:
					// Hour mode sets the boundary two hours after the start of the opening hour,
					// and the name uses that opening hour. For example, a file opened at 14:20 has
					// a boundary of 16:00 and a name ending in 14.log.
					_CurrentFileTimeSign = new DateTime(time.Year, time.Month, time.Day, time.Hour, 0, 0);
                    _CurrentFileTimeSign = _CurrentFileTimeSign.AddHours(2);
					str = time.ToString("yyyyMMddHH'.log'");
					break;
				case LogFileSplit.Daily:
					_CurrentFileTimeSign = new DateTime(time.Year, time.Month, time.Day);
					_CurrentFileTimeSign = _CurrentFileTimeSign.AddDays(1);
					str = time.ToString("yyyyMMdd'.log'");
					break;
				// Weekly sets its boundary seven days after the start of the opening day and puts
				// that day in the name, like Daily.
				case LogFileSplit.Weekly:
					_CurrentFileTimeSign = new DateTime(time.Year, time.Month, time.Day);
					_CurrentFileTimeSign = _CurrentFileTimeSign.AddDays(7);
					str = time.ToString("yyyyMMdd'.log'");
					break;
				case LogFileSplit.Monthly:
					_CurrentFileTimeSign = new DateTime(time.Year, time.Month, 1);
					_CurrentFileTimeSign = _CurrentFileTimeSign.AddMonths(1);
					str = time.ToString("yyyyMM'.log'");
					break;
				case LogFileSplit.Annually:
					_CurrentFileTimeSign = new DateTime(time.Year, 1, 1);
					_CurrentFileTimeSign = _CurrentFileTimeSign.AddYears(1);
                    str = time.ToString("yyyy'.log'");
					break;
				// Sizely, and any other mode, takes the next counter value. The counter starts at
				// 0 in each process, so numbering restarts at 1.log, and an existing file with
				// that name is appended to.
				default: // Sizely
					_fileSymbol++;
					str = _fileSymbol.ToString() + ".log";
					break;
			}

			// The prefix defaults to the process id and '_'. For example, process 4120 writes
			// files named 4120_ followed by the time part.
			_currentFileName = _fileNamePrefix + str.Trim();
			// Picks up the size of a file that already exists, since FileOpen appends to it.
			if (File.Exists(Path.Combine(LogDirectory, _currentFileName)))
			{
				_fileSize = new FileInfo(Path.Combine(LogDirectory, _currentFileName)).Length;
			}
			else
			{
				_fileSize = 0;
			}
            if (Directory.Exists(LogDirectory))
            {
                string[] files = Directory.GetFiles(LogDirectory);
                // When the folder holds more than 30 files, every file there is deleted, not only
                // the old ones. Files that fail to delete are skipped by the empty catch.
                if (files.Length > 30)
                {
                    foreach (string f in files)
                    {
                        try
                        {
                            File.Delete(f);
                        }
                        catch
                        {

                        }
                    }
                }
            }
            else
            {
                Directory.CreateDirectory(LogDirectory);
            }
		}

        /// <summary>
        /// Œƒº˛–¥»Î
        /// </summary>
        /// <param name="msg"></param>
        private void FileWrite(Msg msg)
        {
            try
            {
                // The file is opened lazily on the first entry, using the name set by the
                // constructor or by the last rollover.
                if (_writer == null)
                {
                    FileOpen();
                }
                if (_writer != null)
                {
                    // MaxFileSize is in megabytes. With the default of 2, a new file starts once
                    // more than 2,097,152 bytes have been counted.
                    if ((_logFileSplit != LogFileSplit.Sizely && (DateTime.Now >= _CurrentFileTimeSign))
                        || (_logFileSplit == LogFileSplit.Sizely
                            && _fileSize / 1024.0 / 1024 > _maxFileSize))
                    {

                        // The new name is computed before the old writer is closed, and FileOpen
                        // then opens that new name.
                        GetCurrentFilename();
                        FileClose();
                        FileOpen();
                    }
                    // Each line holds the time with four fractional digits, the level and the
                    // text, separated by tabs.
                    _writer.Write(msg.datetime.ToString("yyyy-MM-dd HH:mm:ss.ffff"));
                    _writer.Write('\x0009');
                    _writer.Write(msg.type);
                    _writer.Write('\x0009');
                    _writer.WriteLine(msg.text);
                    // Dx entries are also sent through DXLog.sendOnce after being logged. Its
                    // return code, or the exception it throws, is added as an extra line.
                    if (msg.type == MsgLevel.Dx)
                    {
                        try
                        {
                            string recode = DXLog.sendOnce(msg.Tel, msg.Temp, msg.OrgCode, msg.text);
                            string k = "发送给：" + msg.Tel + " Temp:" + msg.Temp + " Org:" + msg.OrgCode + " Re:" + recode;
                            _writer.WriteLine(k);
                        }
                        catch (Exception et)
                        {
                            string k = "发送给：" + msg.Tel + " Temp:" + msg.Temp + " Org:" + msg.OrgCode;
                            _writer.WriteLine(et.Message + et.StackTrace + k);
                        }
                    }
                    // The count uses the UTF-8 length of Msg.ToString, not of the line actually
                    // written, so the tracked size is an estimate.
                    _fileSize += Encoding.UTF8.GetBytes(msg.ToString()).Length;
                    _writer.Flush();
                }
            }
            catch (Exception ex)
            {
                // A write failure goes only to the console, and the entry is not written.
                Console.Out.Write(ex);
            }
        }
		/// <summary>
		/// ¥Úø™Œƒº˛¡˜
		/// </summary>
		private void FileOpen()
		{
			if (!Directory.Exists(LogDirectory))
			{
				Directory.CreateDirectory(LogDirectory);
			}
			// Opens the file in append mode with UTF-8 encoding.
			_writer = new StreamWriter(LogDirectory + _currentFileName, true, System.Text.Encoding.UTF8);
		}
		/// <summary>
		/// πÿ±’ŒƒºÚ¡˜
		/// </summary>
		private void FileClose()
		{
			if (_writer != null)
			{
				_writer.Flush();
				_writer.Close();
				_writer.Dispose();
				_writer = null;
                string[] files = Directory.GetFiles(LogDirectory);
                // At close, once the folder holds more than 40 files, files created more than
                // seven days earlier are deleted.
                if (files.Length > 40)
                {
                    foreach (string f in files)
                    {
                        FileInfo fi = new FileInfo(f);
                        if (fi.CreationTime<DateTime.Now.AddDays(-7))
                        {
                            fi.Delete();
                        }
                    }
                }

			}
		}

        /// <summary>
        /// »Ìº˛»’÷æ
        /// </summary>
        /// <param name="msg"></param>
        private void LogWrite(Msg msg)
        {
            // Entries whose level compares below CurrentMsgType (Error by default) are dropped
            // before they are queued. DxWrite and DxUpWrite enqueue directly and skip this filter.
            if (msg.type < CurrentMsgType) return;
            if (_msgs != null)
            {
                lock (_msgs)
                {
                    _msgs.Enqueue(msg);
                }
            }
        }
        public void DxWrite(string tel, string orgcode, string temp, string content)
        {
            if (string.IsNullOrEmpty(orgcode))
            {
                // An empty org code falls back to the configured orgcode.
                orgcode = SelveZa.valdevel.SysConfigManage.getConfig().orgcode + "";
            }
            Msg msg = new Msg();
            msg.OrgCode = orgcode;
            msg.Tel = tel;
            msg.text = content;
            msg.type = MsgLevel.Dx;
            msg.Temp = temp;
            if (_msgs != null)
            {
                lock (_msgs)
                {
                    _msgs.Enqueue(msg);
                }
            }

        }
        /// <summary>
        /// The worker splits text back into class name and connection and inserts a DxSendUp row
        /// instead of writing to the file.
        /// </summary>
        public void DxUpWrite(string tel, int orgcode, string param, string classname, string dbconn)
        {
            Msg msg = new Msg();
            msg.OrgCode = orgcode + "";
            msg.Tel = tel;
            msg.text = classname + "," + dbconn;
            msg.type = MsgLevel.DxUP;
            msg.Temp = param;
            if (_msgs != null)
            {
                lock (_msgs)
                {
                    _msgs.Enqueue(msg);
                }
            }

        }
		/// <summary>
		///  ‰≥ˆ◊÷∑˚¥ÆµΩ»’÷æ
		/// </summary>
		/// <param name="text"></param>
		/// <param name="type"></param>
		public void LogWrite(string text , MsgLevel type)
		{
			LogWrite(new Msg(text , type));
		}
		/// <summary>
		///  ‰≥ˆ◊÷∑˚¥ÆµΩ»’÷æ
		/// </summary>
		/// <param name="text"></param>
		public void LogWrite(string text)
		{
			LogWrite(text , MsgLevel.Debug);
		}

		/// <summary>
		/// π¶ƒÐÀµ√˜
		/// </summary>
		/// <param name="dt"></param>
		/// <param name="text"></param>
		/// <param name="type"></param>
		public void LogWrite(DateTime dt , string text , MsgLevel type)
		{
			LogWrite(new Msg(dt , text , type));
		}
        public void LogWrite(Exception e)
        {
            // Only the first inner exception is included; deeper ones are left out.
            string text = e.Message + e.StackTrace;
            if (e.InnerException != null) text = text + " inner:"+e.InnerException.Message + "，"
                + e.InnerException.StackTrace;
            LogWrite(new Msg(text, MsgLevel.Error));
        }
       /// <summary>
       /// ÕÍ≥…»’÷æ
       /// </summary>
        public void Dispose()
        {
            // Clearing _state does not stop the worker. It closes the file the next time the queue
            // runs empty, and any later entry reopens it.
            if (dao != null) dao.Dispose();
			_state = false;
        }


		    }
}

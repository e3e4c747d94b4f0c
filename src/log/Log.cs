/*
 * Static entry points that tag messages with "[type]" and pass them to NLog.Instance at a chosen
 * level. get reads back the tail of the most recently written log file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace SelveZa.log
{
    /// <summary>
    /// 静态日志入口，写入 NLog.Instance 的队列
    /// </summary>
    public static class Log
    {
        /// <summary>
        /// 跟踪输出（Debug 级）；带异常时按 Error 级记录异常信息
        /// </summary>
        public static void write(string type, string msg)
        {
            // The level is fixed at Debug, whatever the type.
            NLog.Instance.LogWrite("[" + type + "]" + msg, MsgLevel.Debug);
        }

        public static void write(string type, string msg, Exception e)
        {
            // The exception message and stack trace follow msg after one space, at Error level.
            NLog.Instance.LogWrite("[" + type + "]" + msg + " " + e.Message + e.StackTrace, MsgLevel.Error);
        }

        public static void WriteLogs(Exception e)
        {
            NLog.Instance.LogWrite(e);
        }

        public static void WriteLogs(string msg, string type)
        {
            // Infor is the default level for this overload.
            WriteLogs(msg, type, MsgLevel.Infor);
        }

        public static void WriteLogs(string msg, string type, MsgLevel level)
        {
            NLog.Instance.LogWrite("[" + type + "]" + msg, level);
        }

        /// <summary>
        /// 短信发送入队（由 NLog 工作线程调用 DXLog.sendOnce 发送）
        /// </summary>
        public static void DxWrite(string tel, string orgcode, string temp, string content)
        {
            NLog.Instance.DxWrite(tel, orgcode, temp, content);
        }

        /// <summary>
        /// 本进程最新日志文件的最后 200 行，行间以 {rn} 分隔
        /// </summary>
        public static string get()
        {
            NLog log = NLog.Instance;
            if (!Directory.Exists(log.LogDirectory)) return "";
            // The file chosen is the one with the latest LastWriteTime among files whose names
            // start with FileNamePrefix.
            FileInfo f = new DirectoryInfo(log.LogDirectory).GetFiles(log.FileNamePrefix + "*")
                .OrderByDescending(x => x.LastWriteTime).FirstOrDefault();
            if (f == null) return "";
            Queue<string> lines = new Queue<string>();
            // FileShare.ReadWrite lets the file be read while the logger still holds it open for
            // writing.
            using (StreamReader r = new StreamReader(new FileStream(f.FullName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite), Encoding.UTF8))
            {
                string line;
                while ((line = r.ReadLine()) != null)
                {
                    lines.Enqueue(line);
                    // The queue keeps a sliding window, so memory stays at 200 lines however long
                    // the file is.
                    if (lines.Count > 200) lines.Dequeue();
                }
            }
            // Lines "a" and "b" give "a{rn}b"; an empty file gives "".
            return string.Join("{rn}", lines);
        }
    }
}

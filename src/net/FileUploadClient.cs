/*
 * Sends a local file as the body of an HTTP POST to address, either on the calling thread (UpFile)
 * or on a background thread (UpFileAsync), and keeps the first line of the server's reply in
 * revData. With isWriteFileInfo set, the bytes are wrapped as a single multipart/form-data part
 * named file; otherwise the raw bytes are the whole body. Progress, the final result and errors
 * all go through upHandler: a percentage and an elapsed-time and speed text per 4 KB chunk, 101
 * with revData after the reply is read, or -1 with the exception message. Stop clears the flag the
 * send loop checks, but Up resets it to true when it starts.
 */
using System;
using System.Text;
using System.Net;
using System.IO;
using System.Threading;
using SelveZa.call;

namespace SelveZa.net
{ 
    public class FileUploadClient
    {
        private string address;
        public UpFileHandler upHandler;
        public string filePath;
        public string revData;
        public bool isWriteFileInfo = false;

        /// <summary>
        /// Milliseconds for request.Timeout; 900000 is 15 minutes.
        /// </summary>
        private int timeout = 900000;

        public FileUploadClient(String adr)
        {
            address = adr;
        }

        public void setAddress(String adr)
        {
            address = adr;
        }
          
        Thread upmiain = null;
        public void UpFileAsync(String file)
        {
            this.filePath = file;
            upmiain = new Thread(new System.Threading.ThreadStart(Up));
            upmiain.IsBackground = true;
            upmiain.Start();
        }

        public void UpFile(String file)
        {
            this.filePath = file;
            Up();
        }

        private bool isRun = true;
        public void Stop()
        {
            this.isRun = false;
        }

        private void Up()
        {
            isRun = true;
            // The file is opened before the try, so a missing or locked file throws to the caller
            // of Up instead of being reported through upHandler.
            FileStream fs = new FileStream(filePath, System.IO.FileMode.Open, System.IO.FileAccess.Read);
            BinaryReader r = new BinaryReader(fs);
            string boundary = null;
            byte[] headerbytes = null;
            byte[] endbytes = null;
            HttpWebRequest request;
            if (isWriteFileInfo)
            {
                // The boundary is built from the current tick count in hex; it only has to be
                // unlikely to occur inside the file bytes.
                boundary = "----------" + DateTime.Now.Ticks.ToString("x");
                // Closing delimiter: CRLF, two dashes, the boundary and two more dashes, which
                // ends the multipart body after the file bytes.
                endbytes = System.Text.Encoding.ASCII.GetBytes("\r\n--" + boundary + "--\r\n");

                //请求头部信息
                StringBuilder strBuf = new StringBuilder();
                strBuf.Append("--");
                strBuf.Append(boundary);
                strBuf.Append("\r\n");
                strBuf.Append("Content-Disposition: form-data; name=\"");
                strBuf.Append("file");
                strBuf.Append("\"; filename=\"");
                // filename carries filePath exactly as given, so a full local path is sent, not
                // just the file name.
                strBuf.Append(filePath);
                strBuf.Append("\"");
                strBuf.Append("\r\n");
                strBuf.Append("Content-Type: ");
                strBuf.Append("application/octet-stream");
                strBuf.Append("\r\n");
                strBuf.Append("\r\n");
                string strPostHeader = strBuf.ToString();
                // UTF-8 keeps a non-ASCII path intact; the byte count, not the string length, is
                // what goes into ContentLength.
                headerbytes = System.Text.Encoding.UTF8.GetBytes(strPostHeader);

            }
            request = (HttpWebRequest)WebRequest.Create(new Uri(address));
            request.Method = "POST";
            request.AllowWriteStreamBuffering = false;//不要有buffer，否则会服务器会报内存溢出

            request.Timeout = this.timeout;
            long length = 0;
            long speedlength = 0;
            if (isWriteFileInfo)
            {
                request.ContentType = "multipart/form-data; boundary=" + boundary;
                // Header and trailer are counted so the total matches what is written; speedlength
                // keeps only the file bytes for the progress text.
                length = fs.Length + headerbytes.Length + endbytes.Length;
                speedlength = fs.Length;
            }
            else
            {
                length = fs.Length;
                speedlength = length;
            }
            // With write buffering off, this has to be set before GetRequestStream, and the bytes
            // written must match it, e.g. a 10000-byte file with a 150-byte header and a 40-byte
            // trailer needs 10190.
            request.ContentLength = length;
            try
            {
                int bufferLength = 4096;
                byte[] buffer = new byte[bufferLength];
                long offset = 0;
                DateTime startTime = System.DateTime.Now;
                // The first chunk is read before the request stream opens, so the loop always
                // writes the chunk in hand and reads the next one at its end.
                int size = r.Read(buffer, 0, bufferLength);
                Stream postStream = request.GetRequestStream();
                if (isWriteFileInfo) postStream.Write(headerbytes, 0, headerbytes.Length);
                while (isRun && size > 0)
                {
                    postStream.Write(buffer, 0, size);
                    offset += size;
                    TimeSpan span = System.DateTime.Now - startTime;
                    double second = span.TotalSeconds;
                    String msg = "";
                    msg += "已用时：" + second.ToString("F2") + "秒";
                    // Speed is skipped below a millisecond to avoid dividing by nearly zero;
                    // offset / 1024 is whole-kilobyte integer division, e.g. 5000 bytes after 0.5
                    // s gives 4 / 0.5 = 8.00.
                    if (second > 0.001)
                    {
                        msg = msg + " 速度：" + (offset / 1024 / second).ToString("0.00") + "KB/秒";
                    }
                    else
                    {
                        msg += " 正在连接…";
                    }
                    msg += (offset / 1048576.0).ToString("F2") + "M/" + (speedlength / 1048576.0).ToString("F2") + "M"; ;
                    size = r.Read(buffer, 0, bufferLength);
                    if (upHandler != null)
                    {
                        // The percentage is of the full length, header and trailer included, so a
                        // wrapped upload stays below 100 after its last chunk, e.g. 10000 of 10190
                        // gives 98.
                        upHandler((int)(offset * 100 / (double)length), msg);
                    }
                }
                if (isWriteFileInfo) postStream.Write(endbytes, 0, endbytes.Length);
                postStream.Close();
                //response  
                WebResponse response = request.GetResponse();
                Stream instream = response.GetResponseStream();
                StreamReader sr = new StreamReader(instream);

                //返回    
                string strResponse = sr.ReadLine();
                instream.Close();
                sr.Close();
                revData = strResponse;
                
            }
            catch (Exception ex)
            {
                if (upHandler != null)
                {
                    upHandler(-1, ex.Message);
                }
                // Returning here skips the 101 report, so a run reports either -1 or 101 but not
                // both; the finally block still closes the file.
                return;
            }
            finally
            {
                fs.Close();
                r.Close();
            }
            if (upHandler != null)
            {
                upHandler(101, revData);
            }
            if (upmiain != null) upmiain.Abort();
        }
    }
}

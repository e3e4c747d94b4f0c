/*
 * Downloads the body of an HTTP GET at url into a local file, either on the calling thread through
 * DowFile or on a background thread started by DowFileAsync. Progress, completion and failure all
 * go through the DownHandler delegate: a percentage with a text while bytes arrive, 101 once the
 * byte count checks out, and -1 with the exception message otherwise. Stop clears a shared flag
 * that the copy loop checks before each chunk. DowFile sets that flag back to true when it starts,
 * so Stop only affects a transfer that is already running.
 */
using System;
using System.Net;
using System.IO;
using System.Threading;
using SelveZa.call;

namespace SelveZa.net
{ 
    public class FileDownCient
    {
        public DowFileHandler DownHandler;
        public String url;

        private string filePath;

        public FileDownCient(String url)
        {
            this.url = url;
        }
        public void setAddress(String url)
        {
            this.url = url;
        }

        Thread upmiain = null;


        /// <summary>
        /// The path goes into the shared filePath field for Down to read, because ThreadStart
        /// passes no arguments; the call returns at once, so results only arrive through
        /// DownHandler.
        /// </summary>
        public void DowFileAsync(String file)
        {
            this.filePath = file;
            upmiain = new Thread(new ThreadStart(Down));
            upmiain.IsBackground = true;
            upmiain.Start();
        }

        void Down()
        {
            DowFile(filePath);
        }

private bool isRun = true;
        public void Stop()
        {
            this.isRun = false;
        }

        public void DowFile(string file)
        {
            this.filePath = file;
            try
            {
                isRun = true;
                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
                HttpWebResponse res = (HttpWebResponse)(req.GetResponse());
                Stream responseStream = res.GetResponseStream();
                long totalBytes = res.ContentLength;
                Stream stream = new FileStream(filePath, FileMode.Create);
                // Reads in 5 KB chunks; the first read happens before the loop, so an empty body
                // never enters it.
                byte[] bArr = new byte[5 * 1024];
                int size = responseStream.Read(bArr, 0, (int)bArr.Length);
                long downLoadSize = size;
                // Each pass writes the chunk already in hand, then reads and counts the next one,
                // so the reported size runs one chunk ahead of what has been written (the last
                // read adds 0).
                while (isRun && size > 0)
                {
                    stream.Write(bArr, 0, size);
                    size = responseStream.Read(bArr, 0, (int)bArr.Length);
                    downLoadSize += size;
                    // Percentage of Content-Length, e.g. 2621440 of 5242880 bytes gives 50; 0 while
                    // the length is unknown (-1, no Content-Length header).
                    int downPercentage = totalBytes > 0 ? (int)(downLoadSize * 100.0 / totalBytes) : 0;
                    String msg = "已完成:" + downPercentage + "%";
                    // Sizes are shown in megabytes, e.g. 2621440 bytes gives 2.50M.
                    msg += (downLoadSize / 1048576.0).ToString("F2") + "M/" + (totalBytes / 1048576.0).ToString("F2") + "M"; ;
                    if (DownHandler != null)
                    {
                        DownHandler(downPercentage, msg);
                    }
                }
                stream.Close();
                responseStream.Close();
                res.Close();
                req.Abort();
                // Success is reported only when the byte count equals Content-Length, or without a
                // Content-Length when the body was read to its end; 101 signals completion.
                if (downLoadSize == totalBytes || (totalBytes < 0 && size <= 0))
                {
                    if (DownHandler != null) DownHandler(101, "0");
                }
                else
                {
                    // Raised so the catch below reports it: a short transfer, including one cut
                    // off by Stop, ends as -1 with this message.
                    throw new Exception("下载失败");
                }
            }
            catch (Exception ex)
            {
                if (DownHandler != null) DownHandler(-1, ex.Message);
            }
            if (upmiain != null) upmiain.Abort();
        }


    }
}

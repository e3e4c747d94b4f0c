/*
 * Describes one file by name and path, reads its size from disk on first use, and collects text
 * passed to Write in a buffer that Out returns.
 */
using System.Text;

namespace SelveZa.orm
{
    public class UDFileInfo
    {
        public string FileName { get; set; }
        public string FilePath { get; set; }

        private long _fsize = 0;
        public long FileSize
        {
            get
            {
                // Zero means not yet read, so a truly empty file is checked again on every access;
                // a missing file keeps the size at 0 and sets Status.
                if (_fsize == 0)
                {
                    if (System.IO.File.Exists(FilePath))
                    {
                        System.IO.FileInfo f = new System.IO.FileInfo(FilePath);
                        _fsize = f.Length;
                    }
                    else
                    {
                        Status = "无效文件";
                    }
                }
                return _fsize;
            }
        }
        public long UpFileLength { get; set; }

        public string Status { get; set; }

        public string BindId { get; set; }

        public string Pros { get; set; }
        public string FType { get; set; }


        StringBuilder str = new StringBuilder();
        public void Write(string s) { str.Append(s); }

        public string Out { get { return str.ToString(); } }
    }
}

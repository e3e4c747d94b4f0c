/*
 * Static helpers for the site's file handling: reading and writing text and bytes with a named
 * encoding, copying, listing and deleting folder trees, sending files or byte arrays as the HTTP
 * response, and deleting uploads given as site-relative paths. Site-relative paths go through
 * WebTool.GetMapPath or Server.MapPath before touching disk, while Save, Copy and the directory
 * builders expect physical paths with backslash separators. Save(path, obj) and Get<T> pair up to
 * store an object as UTF-8 JSON and read it back through Save and Load. Several methods catch
 * exceptions and return null, false or an empty array instead of throwing.
 */
using ICSharpCode.SharpZipLib.Zip;
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Web;
using System.Text.RegularExpressions;

namespace SelveZa.util
{
    /// <summary>
    /// YFile 的摘要说明
    /// </summary>
    public class YFileLocal
    {
        public YFileLocal()
        {
        }

        /// <summary>
        /// WebOutFile tests an extension against this list with string Contains, so it is a
        /// substring match on the whole list rather than a split on commas.
        /// </summary>
        internal static string ImgType = ".jpg,.jpeg,.png,.gif,.bmp";
        /// <summary>
        /// Load Data From File
        /// </summary>
        /// <param name="ads"></param>
        /// <param name="EnCode"></param>
        /// <returns></returns>
        public static string Load(string ad, string EnCode)
        {

            try
            {
                // An unknown or null encoding name makes Encoding.GetEncoding throw, as does a
                // missing file, and every such failure ends in the catch below, which returns null
                // on both of its branches.
                return File.ReadAllText(ad, Encoding.GetEncoding(EnCode));
            }
            catch
            {
                ///未处理的异常

                if (EnCode == null || EnCode.Trim().Length == 0)
                {
                    return null;
                }

                return null;
            }
        }
        /// <summary>
        ///  save Data to file
        /// </summary>
        /// <param name="Text"></param>
        /// <param name="saveAd"></param>
        /// <param name="EnCode"></param>
        /// <returns></returns>
        public static bool Save(string Text, string saveAd, string EnCode)
        {

            // Every \svn\trunk segment is cut from the path before writing, so
            // D:\proj\svn\trunk\web\a.htm is written to D:\proj\web\a.htm.
            saveAd = saveAd.Replace("\\svn\\trunk", "");
            SelveZa.log.Log.write("保存", "保存页面！" + saveAd);
            // p is everything up to and including the last backslash, which makes Save need
            // backslash-separated paths. With no backslash, p is empty and creating the folder
            // throws.
            string p = saveAd.Substring(0, saveAd.LastIndexOf('\\') + 1);
            if (!Directory.Exists(p))
            {
                creatDirectory(p);
            }

            // append=false overwrites any existing file. The method either returns true or throws,
            // and never returns false.
            using (StreamWriter Sw = new StreamWriter(saveAd, false, Encoding.GetEncoding(EnCode)))
            {
                Sw.Write(Text);
                Sw.Flush();
                Sw.Close();
            }
            SelveZa.log.Log.write("保存", "保存页面成功！" + saveAd);
            return true;
        }
         /// <summary>
        ///  save Data to file
        /// </summary>
        /// <param name="Text"></param>
        /// <param name="saveAd"></param>
        /// <param name="EnCode"></param>
        /// <returns></returns>
        public static bool Save(string Text, string saveAd, System.Text.Encoding EnCode)
        {

            // Same steps as the overload above, but the encoding is given as an object instead of
            // a name, so no lookup can fail.
            saveAd = saveAd.Replace("\\svn\\trunk", "");
            SelveZa.log.Log.write("保存", "保存页面！" + saveAd);
            string p = saveAd.Substring(0, saveAd.LastIndexOf('\\') + 1);
            if (!Directory.Exists(p))
            {
                creatDirectory(p);
            }

            using (StreamWriter Sw = new StreamWriter(saveAd, false, EnCode))
            {
                Sw.Write(Text);
                Sw.Flush();
                Sw.Close();
            }
            SelveZa.log.Log.write("保存", "保存页面成功！" + saveAd);
            return true;
        }
        /// <summary>
        /// Copy A Dir to oth
        /// </summary>
        /// <param name="sourceDirName"></param>
        /// <param name="destDirName"></param>
        public static void Copy(string sourceDirName, string destDirName)
        {
            // msg has an empty body, so this progress message is discarded.
            msg("开始复制文件：" + sourceDirName);

            // A trailing backslash is ensured on both paths so file and folder names can be
            // appended by plain concatenation.
            if (sourceDirName.Substring(sourceDirName.Length - 1) != @"\")
            {
                sourceDirName = sourceDirName + @"\";
            }

            if (destDirName.Substring(destDirName.Length - 1) != @"\")
            {
                destDirName = destDirName + @"\";
            }

            // A missing source folder is skipped silently, and no destination folder is created
            // for it.
            if (Directory.Exists(sourceDirName))
            {
                if (!Directory.Exists(destDirName))
                {
                    Directory.CreateDirectory(destDirName);
                }

                //拷贝文件
                foreach (string files in Directory.GetFiles(sourceDirName))
                {
                    // Existing files of the same name at the destination are overwritten. Files
                    // that exist only at the destination are left in place.
                    File.Copy(files, destDirName + Path.GetFileName(files), true);
                }

                //拷贝子目录       
                foreach (string dirs in Directory.GetDirectories(sourceDirName))
                {
                    // Each subfolder recurses into a destination folder of the same last name;
                    // C:\a\img under source C:\a\ copies to D:\b\img.
                    Copy(dirs, destDirName + dirs.Substring(dirs.LastIndexOf("\\") + 1));
                }
            }
        }

        /// <summary>
        /// 调式信息
        /// </summary>
        /// <param name="msg"></param>
        public static void msg(string msg)
        {
        }

        /// <summary>
        /// Deletes files and subfolders depth first and then the folder itself. Any exception,
        /// including a missing folder, is caught and only passed to the empty msg. A failure part
        /// way leaves what was already deleted gone.
        /// </summary>
        public static void DeleteDir(string aimPath)
        {
            try
            {
                // 检查目标目录是否以目录分割字符结束如果不是则添加之
                if (aimPath[aimPath.Length - 1] != System.IO.Path.DirectorySeparatorChar)
                    aimPath += System.IO.Path.DirectorySeparatorChar;
                // 定义待删除目录下的文件和子目录数组
                string[] dirs = Directory.GetFileSystemEntries(aimPath);
                // 遍历待删除目录下的所有文件和子目录
                foreach (string element in dirs)
                {

                    // 检查element所对应的是文件还是目录判断是否是目录是则进行递归删除
                    if (Directory.Exists(element))
                        ///递归删除子目录

                        DeleteDir(aimPath + Path.GetFileName(element));
                    else
                        ///删除 f目录下的文件
                        File.Delete(aimPath + Path.GetFileName(element));
                }
                // 删除空目录
                Directory.Delete(aimPath, true);
            }
            catch
            {
                // 捕获异常信息
                msg("无法删除");
            }
        }

        /// <summary>
        /// Walks the tree depth first and hands each file's full path to msg. Errors such as a
        /// missing folder are caught.
        /// </summary>
        public static void FindDir(string aimPath)
        {
            try
            {
                // 检查目标目录是否以目录分割字符结束如果不是则添加之
                if (aimPath[aimPath.Length - 1] != System.IO.Path.DirectorySeparatorChar)
                    aimPath += System.IO.Path.DirectorySeparatorChar;
                // 定义待查找目录下的文件和子目录数组
                string[] dirs = Directory.GetFileSystemEntries(aimPath);
                // 遍历待查找目录下的所有文件和子目录
                foreach (string element in dirs)
                {

                    // 检查element所对应的是文件还是目录判断是否是目录是则进行递归查找
                    if (Directory.Exists(element))
                        ///递归查找子目录

                        FindDir(aimPath + Path.GetFileName(element));
                    else
                        msg(aimPath + Path.GetFileName(element));
                }
                // 查找完毕
            }
            catch
            {
                // 捕获异常信息
                msg("路径出错");
            }
        }


        /// <summary>
        /// Splits on '/' and creates each growing prefix joined with backslashes. For "a/b/c" it
        /// creates a\, a\b\ and a\b\c\ (relative to the current directory) and returns "a\b\c\".
        /// </summary>
        public static string creatDirectorys(string mydir)
        {
            string maxuri = "";
            string[] mydirs = mydir.Split('/');//此处的字符与Directory.Separator一样
            for (int i = 0; i < mydirs.Length; i++)
            {
                maxuri = creatDirectory(maxuri + mydirs[i] + "\\");
            }
            return maxuri;
        }
        /// <summary>
        /// The first backslash segment, such as a drive "C:", is kept and not created. For "C:\x\y"
        /// it creates C:\x and then C:\x\y and returns "C:\x\y" with no trailing backslash. A path
        /// with no backslash is returned unchanged.
        /// </summary>
        public static string CreatPathDirectorys(string mydir)
        {
            string[] mystr = mydir.Split('\\');
            string maxuri = mystr[0];
            for (int i = 1; i < mystr.Length; i++)
            {
                maxuri += "\\" + mystr[i];
                creatDirectory(maxuri);
            }
            return maxuri;
        }
        /// <summary>
        /// Returns its input so the builders above can chain calls. CreateDirectory also creates
        /// any missing parent levels.
        /// </summary>
        public static string creatDirectory(string dir)
        {
            if (!System.IO.Directory.Exists(dir))
            {

                System.IO.Directory.CreateDirectory(dir);
            }
            return dir;
        }
        /// <summary>
        /// 获取二进制文件格式数据
        /// </summary>
        public static byte[] ReadByte(string FILE_NAME)
        {
            //打开指定目录下的文件
            FileStream fs = new FileStream(FILE_NAME, FileMode.OpenOrCreate,
                  FileAccess.ReadWrite, FileShare.ReadWrite, 8, FileOptions.Asynchronous);
            // OpenOrCreate means a missing file is created empty and yields an empty array instead
            // of an error.
            byte[] bytes = new byte[fs.Length];
            fs.Read(bytes, 0, bytes.Length);
            fs.Close();
            fs.Dispose();
            fs = null;
            return bytes;
        }

        /// <summary>
        /// 读取文本文件的内容
        /// </summary>
        /// <param name="FILE_NAME">文件路径</param>
        /// <returns></returns>
        public static string ReadTextEx(string FILE_NAME)
        {
            // Decodes with the system default encoding rather than a named one, unlike Load.
            return System.Text.Encoding.Default.GetString(ReadByte(FILE_NAME));
        }

        //下载文件
        public static void WebOutFile(HttpContext context, string fpath)
        {
            // FileType stays "no" unless a dot appears after the first character. Otherwise it is
            // the lower-cased text from the last dot, so "photo.PNG" gives ".png".
            string FileType = "no";
            if (fpath.IndexOf(".") > 0)
            {
                FileType = fpath.Substring(fpath.LastIndexOf(".")).ToLower();
            }
            // The download name is the file name after the last folder separator; for
            // "C:\x\a.txt" it is "a.txt".
            string TitleName = fpath.Substring(fpath.LastIndexOfAny(new[] { '\\', '/' }) + 1);

            if (ImgType.Contains(FileType))
            {
                // Every extension in ImgType is served as image/jpeg regardless of its real
                // format, and everything else as a generic binary download.
                context.Response.ContentType = "image/jpeg ";
            }
            else
            {
                context.Response.ContentType = "application/octet-stream ";//自动识别文件类型。如果是图片也可以直接打开
            }

            // The name is URL-encoded as UTF-8 so non-ASCII names survive in the header; spaces
            // become '+'.
            context.Response.AddHeader("Content-Disposition", "attachment;FileName= " + HttpUtility.UrlEncode(TitleName, System.Text.Encoding.UTF8));

            FileInfo file = new FileInfo(fpath);
            // The headers above are set even when the file is missing. In that case no body is
            // written and the response is not ended here.
            if (file.Exists)
            {
                SelveZa.log.Log.WriteLogs("输出文件", "DOWN");
                byte[] reBytes = new byte[102400];
                FileStream fs = File.OpenRead(fpath);
                long fsLen = fs.Length;
                context.Response.AddHeader("Content-Length", file.Length + "");
                // Sending in 102400-byte chunks with a flush after each keeps memory bounded and
                // lets the loop stop as soon as the client disconnects.
                while (fsLen > 0 && context.Response.IsClientConnected)//如果文件还没有读完并且客户端仍然连接着则继续发送数据
                {
                    // fsLen shrinks by the bytes actually read. A 250000-byte file goes out as
                    // 102400, 102400 and 45200 bytes before fsLen reaches 0.
                    int r = fs.Read(reBytes, 0, Convert.ToInt32(102400L));
                    context.Response.OutputStream.Write(reBytes, 0, r);
                    context.Response.Flush();
                    fsLen = fsLen - r;
                }
                fs.Close();
                // Response.End stops further processing of the request, so the caller's code after
                // this call does not run.
                context.Response.End();
            }
        }








        //下载文件
        public static void WebOutFile(HttpContext context, byte[] infos, bool isImg, bool isZip)
        {

            // ClearContent drops any body already buffered, so only the bytes below are sent.
            context.Response.ClearContent();


            if (isZip)
            {
                // The compressed input is read as text in the system default encoding and handed
                // to StringZip.DecompressToByte. Its result replaces infos for everything below.
                infos = StringZip.DecompressToByte(Encoding.Default.GetString(infos));
            }

            if (isImg)
            {
                // Images get no Content-Disposition or Content-Length header, so a browser shows
                // them inline. Other data is sent as a download named ACC with an explicit length.
                context.Response.ContentType = "image/jpeg ";
            }
            else
            {
                context.Response.ContentType = "application/octet-stream ";//自动识别文件类型。如果是图片也可以直接打开
                context.Response.AddHeader("Content-Disposition", "attachment;FileName=ACC");
                context.Response.AddHeader("Content-Length", "" + infos.Length);
            }

            context.Response.BinaryWrite(infos);

            // The response is ended unless the query string has a non-empty NoReponseEnd value,
            // which lets a caller keep writing after this call.
            if (String.IsNullOrEmpty(context.Request.QueryString["NoReponseEnd"]))
                context.Response.End();
        }


        public static void WebOutFile(byte[] infos, bool isImg, bool isZip)
        {
            // Takes the context from HttpContext.Current, so it only works while a request is
            // being handled.
            WebOutFile(System.Web.HttpContext.Current, infos, isImg, isZip);
        }
        public static void WebOutImg(HttpContext context, byte[] infos, bool isZip)
        {

            // Sends infos as an image, decompressing it first when isZip is true.
            WebOutFile(context, infos, true, isZip);
        }
        public static void WebOutImg(HttpContext context, byte[] infos)
        {

            // Sends infos as an uncompressed image.
            WebOutFile(context, infos, true, false);
        }

        public static string ServerPath(string f)
        {

            // Maps a virtual path to a physical one through the current request's server.
            return System.Web.HttpContext.Current.Server.MapPath(f);
        }
        public static bool Exits(string f)
        {

            // Tests a physical path as given, unlike FileExists, which maps a site path first.
            return System.IO.File.Exists(f);
        }
        public static byte[] getByte(string f)
        {
            return ImageUtil.getFile(f);
        }
        public static void AddSy(byte[] infos, string savepath, string syad, int wz)
        {
            // ImageUtil.AddWatermarkImage returns the watermarked image, which is saved to
            // savepath and then disposed.
            System.Drawing.Image img = ImageUtil.AddWatermarkImage(infos, syad, wz);
            img.Save(savepath);
            img.Dispose();
        }

        /// <summary>
        /// 读取文件数据
        /// </summary>
        /// <param name="fullName">文件路径</param>
        /// <returns></returns>
        public static byte[] GetBinaryFile(string fullName)
        {
            // A missing file or any read error gives an empty array, never null, and the finally
            // block closes the stream on every path.
            if (File.Exists(fullName))
            {
                FileStream theStream = null;
                try
                {
                    theStream = File.OpenRead(fullName);
                    return ConvertStreamToByteBuffer(theStream);
                }
                catch
                {
                    return new byte[0];
                }
                finally
                {
                    if (theStream != null)
                        theStream.Close();
                }
            }
            else
            {
                return new byte[0];
            }
        }
        /// <summary>
        /// 字节转换，获取文件的2机制字节
        /// </summary>
        /// <returns>二进制字节</returns>
        public static byte[] ConvertStreamToByteBuffer(Stream theStream)
        {
            int b;
            MemoryStream tempStream = new MemoryStream();
            try
            {
                // Copies one byte at a time from the stream's current position until ReadByte
                // returns -1 at the end.
                while ((b = theStream.ReadByte()) != -1)
                {
                    tempStream.WriteByte(((byte)b));
                }
                return tempStream.ToArray();
            }
            catch
            {
                // On a read error the bytes gathered so far are dropped and an empty array is
                // returned.
                return new byte[0];
            }
            finally
            {
                tempStream.Close();
            }
        }
        /// <summary>
        /// 保存图片
        /// </summary>
        /// <param name="binData"></param>
        /// <param name="fullName"></param>
        /// <returns></returns>
        public static bool SaveFile(byte[] binData, string fullName)
        {
            FileStream theStream = null;
            // A null binData throws here, before the try, so it propagates instead of becoming
            // false.
            MemoryStream m = new MemoryStream(binData);
            try
            {
                // FileMode.Create overwrites an existing file. Any failure while opening or
                // writing returns false.
                theStream = new FileStream(fullName, FileMode.Create);
                m.WriteTo(theStream);
                return true;
            }
            catch
            {
                return false;
            }
            finally
            {
                m.Close();
                if (theStream != null)
                    theStream.Close();
            }
        }

        /// <summary>
        /// 删除服务器上的文件
        /// </summary>
        /// <param name="_filepath"></param>
        /// <returns></returns>
        public static bool DeleteFile(string _filepath)
        {
            if (string.IsNullOrEmpty(_filepath))
            {
                return false;
            }

            // The site path is mapped to disk first. The method returns true only when a file
            // existed and was deleted; a failing delete throws.
            string filepath = WebTool.GetMapPath(_filepath);
            if (File.Exists(filepath))
            {
                File.Delete(filepath);
                return true;
            }
            return false;
        }
        public static void DeleteUpFile(string _filepath)
        {
            if (string.IsNullOrEmpty(_filepath))
            {
                return;
            }

            string filepath = WebTool.GetMapPath(_filepath);
            if (File.Exists(filepath))
            {
                File.Delete(filepath);
            }

            //删除缩略图;
            if (_filepath.LastIndexOf("/") >= 0)
            {
                // The thumbnail sits beside the file with a "mall_" prefix: /upload/img/a.jpg
                // pairs with /upload/img/mall_a.jpg. Paths without '/' skip this step.
                string tpath = _filepath.Substring(0, _filepath.LastIndexOf("/") + 1) + "mall_" + _filepath.Substring(_filepath.LastIndexOf("/") + 1);
                string tfilepath = WebTool.GetMapPath(tpath);
                if (File.Exists(tfilepath))
                {
                    File.Delete(tfilepath);
                }
            }
        }

        /// <summary>
        /// 删除路径下的图片;
        /// </summary>
        /// <param name="content">内容;</param>
        /// <param name="startstr">开头字符;</param>
        public static void DeleteContentPic(string content, string startstr)
        {
            if (string.IsNullOrEmpty(content))
            {
                return;
            }

            // Captures the src value of each IMG tag, case-insensitively, whether double- or
            // single-quoted. Unquoted src values are not matched. The capture is named 1, which is
            // why Groups[1] is read below.
            Regex r = new Regex("IMG[^>]*?src\\s*=\\s*(?:\"(?<1>[^\"]*)\"|'(?<1>[^']*)')", RegexOptions.IgnoreCase);
            MatchCollection mc = r.Matches(content);

            foreach (Match m in mc)
            {
                string picurl = m.Groups[1].Value;
                // Deletion errors for one picture are swallowed by the empty catch, so the loop
                // goes on to the next match.
                string filepath = WebTool.GetMapPath(picurl);
                try
                {
                    // Only files whose URL starts with startstr, compared case-insensitively, and
                    // whose path stays inside startstr's folder are deleted; a null startstr
                    // throws here and the empty catch swallows it, so nothing is deleted.
                    if (picurl.ToLower().StartsWith(startstr.ToLower()) && Path.GetFullPath(filepath).StartsWith(Path.GetFullPath(WebTool.GetMapPath(startstr)), StringComparison.OrdinalIgnoreCase) && File.Exists(filepath))
                    {
                        File.Delete(filepath);
                    }
                }
                catch
                {
                }
            }
        }
        /// <summary>
        /// 删除服务器目录
        /// </summary>
        /// <param name="_dirpath"></param>
        /// <returns></returns>
        public static bool DeleteDirectory(string _dirpath)
        {
            if (string.IsNullOrEmpty(_dirpath))
            {
                return false;
            }

            string dirpath = WebTool.GetMapPath(_dirpath);
            if (Directory.Exists(dirpath))
            {
                // recursive=true removes the folder together with all its contents.
                Directory.Delete(dirpath, true);
                return true;
            }

            return false;
        }
        /// <summary>
        /// 移动文件夹;
        /// </summary>
        /// <param name="old_dirpath">以前的路径;</param>
        /// <param name="new_dirpath">新路径;</param>
        /// <returns></returns>
        public static bool MoveDirectory(string old_dirpath, string new_dirpath)
        {
            if (string.IsNullOrEmpty(old_dirpath))
            {
                return false;
            }

            string olddirpath = WebTool.GetMapPath(old_dirpath);
            // new_dirpath is not checked for empty. Directory.Move throws if the target already
            // exists, so only a true return means the folder moved.
            string newdirpath = WebTool.GetMapPath(new_dirpath);
            if (Directory.Exists(olddirpath))
            {
                Directory.Move(olddirpath, newdirpath);
                return true;
            }

            return false;
        }

        /// <summary>
        /// 获得文件大小
        /// </summary>
        /// <param name="_filepath"></param>
        /// <returns></returns>
        public static int GetFileSize(string _filepath)
        {
            if (string.IsNullOrEmpty(_filepath))
            {
                return 0;
            }

            string filepath = WebTool.GetMapPath(_filepath);
            if (File.Exists(filepath))
            {
                FileInfo fi = new FileInfo(filepath);
                // The cast applies before the division, so the size is in whole kilobytes rounded
                // down: 1500 bytes gives 1 and 1023 bytes gives 0.
                return (int)fi.Length / 1024;
            }
            return 0;
        }

        /// <summary>
        /// 获得文件扩展名【如：.doc】
        /// </summary>
        /// <param name="_filepath">文件路径</param>
        public static string GetFileExt(string _filepath)
        {
            if (string.IsNullOrEmpty(_filepath))
            {
                return string.Empty;
            }

            // Leading and trailing dots are trimmed, so "a/b.doc" returns "doc" without the dot.
            return Path.GetExtension(_filepath).Trim(new char[] { '.' });
        }

        /// <summary>
        /// 获得文件名称
        /// </summary>
        /// <param name="_filepath"></param>
        /// <returns></returns>
        public static string GetFileName(string _filepath)
        {
            // Only '/' separates names: "a/b/c.txt" gives "c.txt", while a backslash path comes
            // back whole.
            return _filepath.Substring(_filepath.LastIndexOf("/") + 1);
        }
        /// <summary>
        /// 判断文件是否存在
        /// </summary>
        /// <param name="_filepath"></param>
        /// <returns></returns>
        public static bool FileExists(string _filepath)
        {
            // Maps the site path before testing, so a physical path should go to Exits instead.
            string filepath = WebTool.GetMapPath(_filepath);
            if (File.Exists(filepath))
            {
                return true;
            }
            return false;
        }
        //返回值 信息
        public static string GetDomainStr(string key, string uriPath)
        {
            System.Net.WebClient s = new System.Net.WebClient();
            try
            {
                s.Encoding = UTF8Encoding.UTF8;
                // The page is read as UTF-8 text. Any failure returns a fixed message string in
                // place of the content.
                return s.DownloadString(uriPath);
            }
            catch
            {
                return "暂时无法连接!";
            }
        }


        /// <summary>
        /// 保存一个对象为json文件
        /// </summary>
        /// <param name="Path"></param>
        /// <param name="obj"></param>
        public static void Save(String Path, object obj)
        {
            // The object is serialised with JsonHelper.ObjectToJSON and written as UTF-8 through
            // Save, so Save's backslash and \svn\trunk rules apply to Path.
            SelveZa.util.YFileLocal.Save(SelveZa.util.JsonHelper.ObjectToJSON(obj), Path, "UTF-8");
        }

        /// <summary>
        /// 获取一个Json 文件 并转 对象
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="path"></param>
        /// <returns></returns>
        public static T Get<T>(String path)
        {
            // A missing, unreadable or empty file gives default(T), which is null for reference
            // types, instead of a deserialisation error.
            String objJson = SelveZa.util.YFileLocal.Load(path, "UTF-8");
            if (String.IsNullOrEmpty(objJson))
                return default(T);
            return SelveZa.util.JsonHelper.DeserializeJsonToObject<T>(objJson);
        }
        
  
    }
}

/*
 * Reads machine identifiers through WMI, encrypts and decrypts configuration text with DES, and
 * manages a machine-wide Run registry entry. It also runs a self-update check that compares a
 * local file manifest with a downloaded one and hands over to AutoUpdate.exe. The update path goes
 * from CheckForUpdate to _CheckForUpdate, which uses getSoftPath to find the local manifest and
 * DownAutoUpdateFile to fetch the server copy. StartProcess unpacks archives beside the executable
 * before launching a program. A static named pipe, writer, timer, name and window handle carry a
 * heartbeat to a local monitor process.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.Management; 
using System.Windows.Forms;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using System.IO;
using System.IO.Pipes;
using SelveZa.log;

namespace SelveZa.util
{
    public class SoftReg
    {

        /// <summary>
        ///  初始化WindowsAPI属性 FindWindow
        /// </summary>
        /// <param name="lpClassName"></param>
        /// <param name="lpWindowName"></param>
        /// <returns></returns>
        [DllImport("User32.dll", EntryPoint = "FindWindow")]
        extern static int FindWindow(string lpClassName, string lpWindowName);

        /// <summary>
        /// 初始化WindowsAPI属性 SendMessage
        /// </summary>
        [DllImport("User32.dll", EntryPoint = "SendMessage")]
        public static extern int SendMessage(IntPtr hWnd, int Msg, IntPtr wParam, ref COPYDATASTRUCT pcd);
        /// <summary>
        /// WM_COPYDATA lets one window pass a block of data to another through SendMessage with a
        /// COPYDATASTRUCT.
        /// </summary>
        public const int WM_COPYDATA = 0x4A;
        /// <summary>
        /// WM_COPYDATA 消息数据结构
        /// </summary>
        public struct COPYDATASTRUCT
        {
            /// <summary>
            /// dwData carries a caller-defined integer tag; cbData must hold the byte length of
            /// lpData.
            /// </summary>
            public int dwData;
            public int cbData;
            /// <summary>
            /// LPStr marshals lpData as a pointer to a null-terminated ANSI string, so text is
            /// converted to the ANSI code page.
            /// </summary>
            [MarshalAs(UnmanagedType.LPStr)]
            public string lpData;
        }
        #region 硬件身份验证
       /// <summary>
       /// 得到硬盘ID
       /// </summary>
       /// <returns></returns>
        public static string GetHardDiskID()
        {
            // Stays empty if the WMI query or any conversion throws.
            string HardDiskID = string.Empty;
            try
            {
                //创建管理对象实例
                ManagementObjectSearcher MOS = new ManagementObjectSearcher("SELECT * FROM Win32_DiskDrive");
                uint sig =0;
                // Every drive overwrites sig, so the last drive enumerated wins; if any drive
                // lacks a numeric signature, the exception skips the assignment below and an empty
                // string is returned even when earlier drives had one. With no drives the result
                // is "0".
                foreach (ManagementObject MO in MOS.Get())
                {
                   sig = Convert.ToUInt32(MO["signature"].ToString());
                }
                HardDiskID = sig.ToString();
            }
            catch
            {
                //防止产生异常
            }
            return HardDiskID;   //返回硬盘的硬件标识号
        }

        /// <summary>
        /// WMI获取MAC地址
        /// </summary>
        /// <returns></returns>
        public static string GetLocalMac()
        {
            // Stays null when no adapter has IP enabled.
            string sMac = null;

            // 创建一个ManagementObjectSearcher对象，其值为一个SELECT语句
            ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_NetworkAdapterConfiguration");
            //使用ManagementObjectSearcher的Get方法即可返回一个ManagementObjectCollection，在这个集合中包含所有符合Select条件的记录
            ManagementObjectCollection collection = searcher.Get();
            //获取集合中启用IP的网卡的MAC地址
            foreach (ManagementObject mo in collection)
            {
                // Each IP-enabled adapter overwrites sMac, so the last one in WMI order is
                // returned.
                if (mo["IPEnabled"].ToString() == "True")
                    sMac = mo["MacAddress"].ToString();
            }

            return sMac;
        }

        /// <summary>
        /// 获取c盘volumSerialnumber
        /// </summary>
        /// <returns></returns>
        public static string GetDiskVolumeSerialNumber()
        {
            ManagementClass mangnit = new ManagementClass("Win32_NetworkAdapterConfiguration");
            // Binds directly to the C: logical disk; if it is absent, Get throws and the exception
            // reaches the caller, unlike GetHardDiskID.
            ManagementObject disk = new ManagementObject("win32_logicaldisk.deviceid=\"c:\"");
            disk.Get();
            return disk.GetPropertyValue("VolumeSerialNumber").ToString();
        }

        /// <summary>
        /// 获取CPU序列号
        /// </summary>
        /// <returns></returns>
        public static string getCpu()
        {
            // Null when WMI returns no processor instance.
            string strCpu = null;
            ManagementClass myCpu = new ManagementClass("win32_Processor");
            ManagementObjectCollection myCpuConnection = myCpu.GetInstances();
            foreach (ManagementObject myObject in myCpuConnection)
            {
                // Only the first processor is read; the break stops the loop after one instance.
                strCpu = myObject.Properties["Processorid"].Value.ToString();
                break;
            }

            return strCpu;
        }

        /// <summary>
        /// 获取到授权的机器码
        /// </summary>
        public string getMNum()
        {
            // The machine code is the C: volume serial alone; the disk, MAC and CPU helpers above
            // are not combined into it.
            string diskvolume = GetDiskVolumeSerialNumber();
            return diskvolume;
        }
        #endregion
        #region 客户端配置文件的加密解密方法

        //通过des加密 对称密钥加密和解密
        public string EnText(string Text, string sKey)//通过des加密
        {
            // Returns the DES-CBC ciphertext as uppercase hex, two characters per byte, and a
            // single space on any failure; DeText reverses it.
            System.Text.StringBuilder Sbr = new StringBuilder();
            // Before encryption a fixed suffix is appended, which DeText strips again. The 8-byte
            // key is the first 8 hex characters of SHA-1 over the first 8 hex characters of
            // MD5(sKey). The IV is built the same way with MD5 as the second hash, so DeText needs
            // the same sKey to rebuild both.
            try
            {
                //des对象
                System.Security.Cryptography.DESCryptoServiceProvider des = new
                System.Security.Cryptography.DESCryptoServiceProvider();
                //明文转字节数组
                byte[] bText = System.Text.Encoding.Default.GetBytes(Text + "TEXT_SUFFIX_PLACEHOLDER");
                //对称密钥赋给 des对象
                des.Key = System.Text.Encoding.ASCII.GetBytes(System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(sKey, "md5").Substring(0, 8), "sha1").Substring(0, 8));
                //对称初始化向量赋给des对象
                des.IV = System.Text.Encoding.ASCII.GetBytes(System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(sKey, "md5").Substring(0, 8), "md5").Substring(0, 8));
                //新建明文个数组流
                System.IO.MemoryStream ms = new System.IO.MemoryStream();
                //根据如上三个变量去创建加密转换
                System.Security.Cryptography.CryptoStream cs = new
                System.Security.Cryptography.CryptoStream(ms, des.CreateEncryptor(),
                System.Security.Cryptography.CryptoStreamMode.Write);
                //执行加密
                cs.Write(bText, 0, bText.Length);
                // FlushFinalBlock writes the last block with PKCS7 padding; without it the tail of
                // the ciphertext would be missing from ms. E.g. 13 plaintext bytes become 16
                // ciphertext bytes, i.e. 32 hex characters.
                cs.FlushFinalBlock();
                //加密后的字符转转换为字符串
                foreach (byte a in ms.ToArray())
                {
                    //使用facamax（x2）拼接字符串 x是小写16进制输入使用大写X为大写16进制输出 0表示定义每个数字都是用两位数表示
                    Sbr.AppendFormat("{0:X2}", a);
                }
                //返回16进制的加密结果
                return Sbr.ToString();
            }
            catch
            {
                //加密异常返回空格
                return " ";
            }
        }
        /// <summary>
        /// Decodes the hex from EnText back to bytes, decrypts with the key and IV derived as in
        /// EnText, and removes the suffix; bad hex, a wrong key or a padding error yields an empty
        /// string.
        /// </summary>
        public string DeText(string Text, string sKey)//通过des解密
        {
            try
            {
                System.Security.Cryptography.DESCryptoServiceProvider des = new
                System.Security.Cryptography.DESCryptoServiceProvider();
                //存储16进制字符串每个字符对应十进制数字的字节数字，每2个字符的16进制存储为1个字节
                int len = Text.Length / 2;
                // Two hex characters give one byte; an odd trailing character is ignored because
                // len rounds down, e.g. 5 characters give 2 bytes.
                byte[] result = new byte[len];
                //提示转化
                for (int x = 0; x < len; x++)
                {
                    //取到16进制中的两个字母的数字如26
                    int i = Convert.ToInt32(Text.Substring(x * 2, 2), 16);
                    result[x] = ((byte)i);//转为数组存储
                }
                //对称密钥赋给 des对象
                des.Key = System.Text.Encoding.ASCII.GetBytes(System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(sKey, "md5").Substring(0, 8), "sha1").Substring(0, 8));
                //对称初始化向量赋给des对象
                des.IV = System.Text.Encoding.ASCII.GetBytes(System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(sKey, "md5").Substring(0, 8), "md5").Substring(0, 8));
                //新建明文个数组流
                System.IO.MemoryStream ms = new System.IO.MemoryStream();
                //根据如上三个变量去创建解密转换
                System.Security.Cryptography.CryptoStream cs = new
                System.Security.Cryptography.CryptoStream(ms, des.CreateDecryptor(),
                System.Security.Cryptography.CryptoStreamMode.Write);
                //执行解密
                cs.Write(result, 0, result.Length);
                // The suffix is removed wherever it occurs in the decrypted text, not just at the
                // end, and bytes are decoded with the default code page to match EnText.
                cs.FlushFinalBlock();
                //解密后的字符转转换为字符串
                return System.Text.Encoding.Default.GetString(ms.ToArray()).Replace("TEXT_SUFFIX_PLACEHOLDER", "");
            }
            catch
            {
                //解密异常返回空串
                return "";
            }
        }
        #endregion
        /// <summary>
        /// 客户端开机启动注册表写入
        /// </summary>
        /// <param name="Started"></param>
        public static void RunWhenStart(bool Started,string name,string path)
        {
            // Uses the machine-wide Run key, so the entry applies to every user; CreateSubKey
            // opens the key or creates it if missing.
            RegistryKey loca = Registry.LocalMachine;
            RegistryKey runKey = loca.CreateSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run\");

            if (Started == true)
            {
                try
                {
                    // An existing value is left untouched even if it points elsewhere, so
                    // registering twice with different paths keeps the first.
                    if (runKey.GetValue(name) == null)
                        runKey.SetValue(name, path);
                    loca.Close();
                }
                catch (Exception ex)
                {
                   throw ex;
                }

            }
            else
            {
                // Deletion failures, such as the value not existing, are silently ignored.
                try
                {
                    runKey.DeleteValue(name);
                    loca.Close();
                }
                catch (Exception)
                {

                }
            }

        }
        /// <summary>
        /// 获取程序安装文件路径
        /// </summary>
        /// <returns></returns>
        public static string getSoftPath()
        {
            // Fixed folder name appended to the chosen drive root.
            string path = "braratro";

            // index counts every drive visited, ready or not, so index > 0 only excludes the first
            // drive in GetDrives order.
            int index = 0;
            DriveInfo res = null;
            //获取驱动盘信息
            DriveInfo[] df = DriveInfo.GetDrives();

            //取第一个就绪的固定盘(非第一个盘)
            foreach (DriveInfo d in df)
            {
                // Example: with C:\ and D:\ both fixed and ready, D:\ is chosen here; with only
                // C:\, this pass finds nothing.
                if (d.IsReady && index > 0 && d.DriveType == DriveType.Fixed)
                {
                    res = d;
                    //跳循环条件
                    break;
                }
                //存储取了第几个盘
                index = index + 1;
            }

            // The fallback accepts the first drive too, so a machine with one fixed disk still
            // gets a folder on it.
            if (res == null)
            {
                //遍历一下所有盘中第一个处于准备状态的固定盘
                foreach (DriveInfo d in df)
                {
                    if (d.IsReady && d.DriveType == DriveType.Fixed)
                    {
                        res = d;
                        //跳循环条件
                        break;
                    }
                }
            }

            // When no ready fixed drive exists, the executable's folder is returned and no
            // directory is created.
            if (res != null)
            {
                // DriveInfo.Name already ends with a backslash, e.g. "D:\", so plain concatenation
                // forms the folder path.
                path = res.Name + path;
                    if (!Directory.Exists(path))
                    {
                        Directory.CreateDirectory(path);
                    }
                //返回装载盘
                    return path;
             
            }
            else
            {
                //返回当前程序执行的路径
                return Application.StartupPath;
            }

        }
        /// <summary>
        /// 检测是否需要升级
        /// </summary>
        /// <param name="npath">需要从路径中去掉的子目录</param>
        /// <param name="fname">主程序名称</param>
        /// <returns></returns>
        private static int _CheckForUpdate(string npath,string fname)
        {
            // Local manifest is the install path, a backslash, fname and "UpdateList.xml".
            string local_xmlpath = getSoftPath()+ "\\"+fname+"UpdateList.xml";
            if (npath != null)
            {
                // Removes every occurrence of a backslash followed by npath, so a path segment
                // named npath is dropped from the manifest location.
                local_xmlpath = local_xmlpath.Replace("\\" + npath, "");
            }
            
            // -1 means the check could not be made, as distinct from 0, which means nothing needs
            // updating.
            if (!File.Exists(local_xmlpath))
            {
                    return -1;  
            }
            // Everything up to the download runs outside the try below, so exceptions here reach
            // the caller instead of becoming -1.
            XmlFiles local_xf = new XmlFiles(local_xmlpath);

            //临时目录
            string tempPath = System.Environment.GetEnvironmentVariable("Temp") + @"\_" + local_xf.FindNode("//Application").Attributes["applicationId"].Value + @"_y_x_m_\";

            //更新地址
            string UpdaterUrl = local_xf.GetNodeValue("//Url") + fname + "UpdateList.xml?r="+StringUtil.Random(1000, 30000);
            //从远程下载文件
            DownAutoUpdateFile(tempPath, UpdaterUrl, fname);

            // DownAutoUpdateFile writes to this same folder and file name; since its failures are
            // swallowed, a server manifest left there by an earlier run may be the one compared.
            string serverPath = tempPath + fname + "UpdateList.xml";


            // No downloaded manifest means no comparison, reported as -1.
            if (!File.Exists(serverPath))
            {
                return -1;
            }

            try
            {
                XmlFiles ServerFile = new XmlFiles(serverPath);
                XmlFiles LocalFile = new XmlFiles(local_xmlpath);

                //获取服务器清单中的文件节点
                System.Xml.XmlNodeList ServerNode = ServerFile.GetNodeList("AutoUpdater/Files");
                //获取本地清单中的文件节点
                System.Xml.XmlNodeList LocalNode = LocalFile.GetNodeList("AutoUpdater/Files");

                //arraylist集合用于存储本地文件名称和版本
                ArrayList L = new ArrayList();
                //循环获取本地的文件名称和文件版本
                for (int i = 0; i < LocalNode.Count; i++)
                {
                    System.Xml.XmlNode n = LocalNode.Item(i);
                    if (n != null)
                    {
                        // L is a flat list of pairs, each name followed by its version, so L[index
                        // + 1] below is the version of the name found at index.
                        string name = n.Attributes["Name"].Value.Trim();
                        string ver = n.Attributes["Ver"].Value.Trim();

                        L.Add(name);//文件名称
                        L.Add(ver);//文件版本
                    }
                }

                int UpdateFileCount = 0;
                //循环比较服务器的文件数据
                for (int i = 0; i < ServerNode.Count; i++)
                {
                    //定义string数组存文件的版本
                    string[] s = new string[3];

                    // A server entry without a Name or Ver attribute throws, and the catch turns
                    // the whole check into -1.
                    string srv_name = ServerNode.Item(i).Attributes["Name"].Value.Trim();
                    string srv_ver = ServerNode.Item(i).Attributes["Ver"].Value.Trim();

                    //在本地集合中查找服务器文件名称
                    int index = L.IndexOf(srv_name);
                    //本地不存在则更新文件数加一
                    if (index == -1)
                    {
                        s[0] = srv_name;
                        //服务器版本
                        s[1] = srv_ver;
                        UpdateFileCount++;
                    }
                    else if (index > -1 && !(srv_ver.Equals(L[index + 1].ToString())))
                    {//本地存在但版本不同则更新文件数加一
                        s[0] = srv_name;
                        s[1] = srv_ver;
                        UpdateFileCount++;
                    }
                }


                // Count of server files that are new or changed; 0 means up to date.
                return UpdateFileCount;

            }
            catch (Exception ex)
            {
                Log.WriteLogs(ex);
                //解析升级异常返回-1
                return -1;
            }
        }

        /// <summary>
        /// Checks for an update and, when at least one file differs, starts AutoUpdate.exe and then
        /// ends this program.
        /// </summary>
        public static void CheckForUpdate(string pname)
        {
            //获取程序名称去掉.exe
            string fname=pname.Replace(".exe","");
            // Replace removes ".exe" anywhere in the name, e.g. "App.exe" gives "App" and the
            // manifest AppUpdateList.xml; the updater then receives "App-App.exe" as its argument.
            int UpdateFileCount = _CheckForUpdate(null, fname);
            //检测到需要升级的文件
            if (UpdateFileCount > 0)
            {
                //开始自动更新程序
                Process.Start(Application.StartupPath + "\\AutoUpdate.exe", fname+"-"+pname);
                //关闭当前程序
                foreach (Process p in Process.GetProcesses())
                {
                    //主程序
                    if (pname == p.ProcessName)
                    {
                        // Every process whose ProcessName equals pname exactly is killed, which
                        // can include this one; Environment.Exit ends it otherwise. The updater is
                        // started first so it is already running when the program goes away.
                        p.Kill();
                    }
                }

                //杀死自己
                Environment.Exit(0);
            }
        }
        /// <summary>
        /// For programs in a subfolder: pname is the manifest name unchanged, npath is stripped
        /// from both the manifest and updater paths, and the updater gets no arguments.
        /// </summary>
        public static void CheckForUpdate(string pname,string npath)
        {
          
            int UpdateFileCount = _CheckForUpdate(npath, pname);
            //检测到需要升级的文件
            if (UpdateFileCount > 0)
            {

                //开始自动更新程序
                string AutoUpdatePath = Application.StartupPath + "\\AutoUpdate.exe";
                // Example: a startup path of C:\X\sub with npath "sub" gives C:\X\AutoUpdate.exe.
                AutoUpdatePath = AutoUpdatePath.Replace("\\" + npath, "");

                Process.Start(AutoUpdatePath);


                //关闭当前程序
                foreach (Process p in Process.GetProcesses())
                {
                    //主程序
                    if (pname == p.ProcessName)
                    {
                        // Same shutdown as the other overload: matching processes are killed, then
                        // Environment.Exit ends this one.
                        p.Kill();
                    }
                }

                //杀死自己
                Environment.Exit(0);
            }
        }
        /// <summary>
        /// 解压程序目录下的压缩包并启动指定程序
        /// </summary>
        /// <param name="dir"></param>
        /// <param name="exename"></param>
        /// <param name="pa"></param>
        public static void StartProcess(string dir,string exename,Dictionary<string,string> pa)
        {
                        // Files are listed from the executable's own folder, not the dir
                        // subfolder, so only archives sitting beside the executable are unpacked.
                        string[] fs = Directory.GetFiles(Application.StartupPath);
            //判断是否存在目录
            string arpath = Application.StartupPath + "\\" + dir + "\\";
            if (!Directory.Exists(arpath)) Directory.CreateDirectory(arpath);

            if(pa!=null)  sysorm.SystemConfig.Save(pa, dir + "\\system.ini");
           

            List<string> Cozips=new List<string>();
            foreach (string f in fs)
            {
                // Contains matches ".zip" anywhere in the full path, not only as the extension.
                if(f.Contains(".zip"))
                {
                     Cozips.Add(f); 

                }
            }
            // InitAlert is shown modally with the archive list and the target folder; an error it
            // records is rethrown, so nothing is launched after a failed unpack.
            if (Cozips.Count > 0)
            {
                //解压方法
                sysorm.InitAlert startalert = new sysorm.InitAlert(Cozips,arpath);
                startalert.ShowDialog();
                if (startalert.Error != null) throw startalert.Error;
            }

                string spath = Application.StartupPath + "\\" + dir + "\\" + exename;

                // The program is started from the dir subfolder whether or not any archive was
                // found.
                Process.Start(spath);

        }

        /// <summary>
        /// Downloads the manifest into downpath with YWebClient's Timeout set to 5000; any download
        /// error is swallowed, so callers must check whether the file exists.
        /// </summary>
        public static void DownAutoUpdateFile(string downpath, string UpdaterUrl,string fname)
        {
            if (!Directory.Exists(downpath))
                Directory.CreateDirectory(downpath); //创建文件夹

            string localFile = downpath + "/"+fname+"UpdateList.xml";
           
                try
                {
                    SelveZa.net.YtHttp.YWebClient tw = new net.YtHttp.YWebClient();
                    tw.Timeout = 5000;
                    tw.DownloadFile(UpdaterUrl, localFile);//下载升级清单文件到本地
                }
                catch { }
          
        }
        /// <summary>
        /// Single static client for the local pipe YtMonitor, shared by the timer handler and
        /// UnRegRegMonitor.
        /// </summary>
        static NamedPipeClientStream pipeClient = new NamedPipeClientStream(".", "YtMonitor", PipeDirection.InOut, PipeOptions.Asynchronous, System.Security.Principal.TokenImpersonationLevel.None);
        static StreamWriter sw = null;
        /// <summary>
        /// Windows Forms timer, so Tick runs on the thread that created it and fires only while
        /// that thread pumps messages.
        /// </summary>
        static Timer monitor;

        /// <summary>
        /// 注册监控进程
        /// </summary>
        /// <param name="_proname"></param>
        public static void RegMonitor(string _proname)
        {
            // Only the first call with a non-empty name takes effect; proname is set before the
            // timer check, so later calls are ignored even with another name.
            if (String.IsNullOrEmpty(proname))
            {
                proname = _proname;
                if (monitor == null)
                {
                  
                    if (mwindowMainup == 0)
                    {
                        // The window lookup by title is cached in mwindowMainup; 0 means not
                        // found.
                        mwindowMainup = FindWindow(null, "监控程序");
                    }

                    //没有监控程序则自动启动监控程序
                    if (mwindowMainup < 1)
                    {
                        // Starts the monitor from the executable's folder when no such window
                        // exists.
                        Process.Start(Application.StartupPath + "\\YtMonitor.exe");
                    }
                  
                    monitor = new Timer();
                    // A heartbeat is attempted every 5000 ms.
                    monitor.Interval = 5000;
                    monitor.Tick += new EventHandler(monitor_Tick);
                    monitor.Start();
                }
            }
        }

        /// <summary>
        /// Handle of the monitor window from FindWindow, 0 until found.
        /// </summary>
        static int mwindowMainup = 0;
        private static void monitor_Tick(object sender, EventArgs e)
        {
            try
            {
                // Connect waits at most 100 ms; a timeout throws, the catch swallows it, and the
                // next tick tries again, so a monitor that starts late is picked up on a later
                // tick.
                if (!pipeClient.IsConnected)
                {
                    pipeClient.Connect(100);
                    sw = new StreamWriter(pipeClient);
                    // AutoFlush pushes each WriteLine through the pipe at once instead of
                    // buffering it.
                    sw.AutoFlush = true;
                }
                if (pipeClient.IsConnected)
                {
                    // The message is "heart:" followed by the registered name, one per line, e.g.
                    // heart:App.
                    sw.WriteLine("heart:" + proname);
                }
            }
            catch { }
        }

        /// <summary>
        /// Sends "exit:" plus the name and closes the pipe and writer, but only while connected;
        /// otherwise nothing is sent.
        /// </summary>
        private void UnRegRegMonitor()
        {
            if (pipeClient != null)
            {
                if (pipeClient.IsConnected)
                {
                    sw.WriteLine("exit:" + proname);
                    pipeClient.Close();
                    sw.Close();
                }
            }
           
        }
        /// <summary>
        /// Name registered by RegMonitor; empty until a registration happens.
        /// </summary>
        static string proname = "";


    }
}

/*
 * Windows RAS calls through P/Invoke. Connect reads the dial settings saved for an entry and dials
 * synchronously. Disconnect lists the active connections and hangs up each one. HangUp waits until
 * a handle is really released. The private structs copy the native layouts, and each call sets
 * dwSize to the struct's marshalled size first so the API accepts the buffer.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace SelveZa.net.util
{
    /// <summary>
    /// Windows 拨号连接（ADSL等），通过 rasapi32.dll；非Windows系统上调用会抛出 DllNotFoundException
    /// </summary>
    public class RASDisplay
    {
        /// <summary>
        /// The string fields are fixed-length inline Unicode buffers, so the marshalled size, and
        /// with it dwSize, depends on these SizeConst values.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct RASCONN
        {
            public int dwSize;
            public IntPtr hrasconn;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 257)] public string szEntryName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 17)] public string szDeviceType;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 129)] public string szDeviceName;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct RASCONNSTATUS
        {
            public int dwSize;
            public int rasconnstate;
            public int dwError;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 17)] public string szDeviceType;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 129)] public string szDeviceName;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct RASDIALPARAMS
        {
            public int dwSize;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 257)] public string szEntryName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 129)] public string szPhoneNumber;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 129)] public string szCallbackNumber;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 257)] public string szUserName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 257)] public string szPassword;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)] public string szDomain;
        }

        [DllImport("rasapi32.dll", CharSet = CharSet.Unicode)]
        private static extern int RasEnumConnections([In, Out] RASCONN[] lprasconn, ref int lpcb, out int lpcConnections);
        [DllImport("rasapi32.dll", CharSet = CharSet.Unicode)]
        private static extern int RasGetConnectStatus(IntPtr hrasconn, ref RASCONNSTATUS lprasconnstatus);
        [DllImport("rasapi32.dll", CharSet = CharSet.Unicode)]
        private static extern int RasGetEntryDialParams(string lpszPhonebook, ref RASDIALPARAMS lprasdialparams, out bool lpfPassword);
        [DllImport("rasapi32.dll", CharSet = CharSet.Unicode)]
        private static extern int RasDial(IntPtr lpRasDialExtensions, string lpszPhonebook, ref RASDIALPARAMS lpRasDialParams, int dwNotifierType, IntPtr lpvNotifier, ref IntPtr lphRasConn);
        [DllImport("rasapi32.dll", CharSet = CharSet.Unicode)]
        private static extern int RasHangUp(IntPtr hrasconn);

        /// <summary>
        /// 用系统电话簿中保存的账号密码同步拨号
        /// </summary>
        /// <param name="name">拨号连接名称，如 ADSL</param>
        public void Connect(string name)
        {
            // Only dwSize and the entry name are set; RasGetEntryDialParams fills in the rest,
            // including the saved user name and password.
            RASDIALPARAMS p = new RASDIALPARAMS { dwSize = Marshal.SizeOf(typeof(RASDIALPARAMS)), szEntryName = name };
            bool hasPwd;
            // A null phonebook means the system default phonebook; hasPwd is not used.
            int r = RasGetEntryDialParams(null, ref p, out hasPwd);
            if (r != 0) throw new Exception("读取拨号连接[" + name + "]失败，错误码：" + r);
            IntPtr h = IntPtr.Zero;
            // With notifier type 0 and a null notifier, RasDial is synchronous and returns only
            // when dialling has succeeded or failed.
            r = RasDial(IntPtr.Zero, null, ref p, 0, IntPtr.Zero, ref h);
            if (r != 0)
            {
                // A failed dial can still return a handle, which must be hung up to release it.
                if (h != IntPtr.Zero) HangUp(h);
                throw new Exception("拨号[" + name + "]失败，错误码：" + r);
            }
        }

        /// <summary>
        /// 挂断当前所有拨号连接
        /// </summary>
        public void Disconnect()
        {
            int size = Marshal.SizeOf(typeof(RASCONN));
            // Room for 16 connections; only the first element's dwSize has to be set for the API.
            RASCONN[] cs = new RASCONN[16];
            cs[0].dwSize = size;
            // cb passes the buffer size in bytes; with more than 16 active connections the call
            // returns nonzero and the method throws.
            int cb = size * cs.Length, n;
            int r = RasEnumConnections(cs, ref cb, out n);
            if (r != 0) throw new Exception("读取拨号连接失败，错误码：" + r);
            // n is the number of entries actually filled, so only those are hung up.
            for (int i = 0; i < n; i++) HangUp(cs[i].hrasconn);
        }

        /// <summary>
        /// 挂断并等待连接真正结束
        /// </summary>
        private static void HangUp(IntPtr h)
        {
            // RasHangUp returns before the connection is fully closed.
            RasHangUp(h);
            // The next loop polls every 100 ms until RasGetConnectStatus fails, which means the
            // handle is gone; it has no timeout.
            RASCONNSTATUS st = new RASCONNSTATUS { dwSize = Marshal.SizeOf(typeof(RASCONNSTATUS)) };
            while (RasGetConnectStatus(h, ref st) == 0) Thread.Sleep(100);
        }
    }
}

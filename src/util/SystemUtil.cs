/*
 * Reads machine identity facts through WMI queries on Win32 classes: processor id, disk model,
 * logged-on user, system type and MAC address, plus a machine code built from the first two. All
 * values except MacAddress are read once and kept in static fields, so later reads skip the query.
 * Any exception during a query is swallowed, and the string "unknow" is returned instead.
 * SetServicePoint is separate from WMI: it sets the default per-host connection limit to 1024 and
 * logs the change.
 */
using System;
using System.Management;
using System.Net;
using SelveZa.log;

using System.Runtime.InteropServices;

namespace SelveZa.util
{
    public class SystemUtil
    {
        private static string cpuid = null;
        /// <summary>
        /// Set only after this class itself changed the connection limit.
        /// </summary>
        private static bool IsSetServicePoint = false;
        /// <summary>
        /// CPUID
        /// </summary>
        public static string CpuID
        {
            get
            {
                if (string.IsNullOrEmpty(cpuid))
                {
                    try
                    {
                        // Starts empty so that, if no processor reports an id, the property
                        // returns an empty string and the query runs again on the next read.
                        cpuid = "";
                        ManagementClass mc = new ManagementClass("Win32_Processor");
                        ManagementObjectCollection moc = mc.GetInstances();
                        foreach (ManagementObject mo in moc)
                        {

                            cpuid = mo.Properties["ProcessorId"].Value.ToString();
                            if (!string.IsNullOrEmpty(cpuid))
                            {
                                break;
                            }
                        }
                        moc = null;
                        mc = null;
                    }
                    catch
                    {
                        // The fallback is non-empty, so a failed query is cached and never
                        // retried.
                        cpuid = "unknow";
                    }
                    finally
                    {

                    }
                }
                return cpuid;
            }
        }
        public static void SetServicePoint(string t)
        {
            if (!IsSetServicePoint)
            {

                // If the limit is already 1024, the flag stays false and this check simply repeats
                // on each call.
                if (ServicePointManager.DefaultConnectionLimit != 1024)
                {
                    // The limit caps concurrent connections per host for ServicePoint objects
                    // created afterwards; t only names the log category.
                    ServicePointManager.DefaultConnectionLimit = 1024;
                    Log.WriteLogs("设置:ServicePointManager=1024", t + ".Request", MsgLevel.Error);

                    IsSetServicePoint = true;
                }
            }

        }
        private static string diskid = null;
        /// <summary>
        /// 硬盘ID
        /// </summary>
        public static string DiskID
        {
            get
            {
                // Same caching as CpuID: the Model of the first drive with a non-empty model is
                // kept, and an empty result is queried again on the next read.
                if (string.IsNullOrEmpty(diskid))
                {
                    try
                    {
                        ManagementClass mc = new ManagementClass("Win32_DiskDrive");
                        ManagementObjectCollection moc = mc.GetInstances();
                        foreach (ManagementObject mo in moc)
                        {

                            diskid = (string)mo.Properties["Model"].Value;

                            if (!string.IsNullOrEmpty(diskid))
                            {
                                break;
                            }
                        }
                        moc = null;
                        mc = null;
                    }
                    catch
                    {
                        diskid = "unknow";
                    }
                    finally
                    {

                    }
                }
                return diskid;
            }
        }
        private static string username = null;
        /// <summary>
        /// 用户名
        /// </summary>
        public static string UserName
        {
            get
            {
                // Unlike CpuID and DiskID, only null triggers a query, so an empty result is
                // cached too.
                if (username == null)
                {
                    try
                    {
                        ManagementClass mc = new ManagementClass("Win32_ComputerSystem");
                        ManagementObjectCollection moc = mc.GetInstances();
                        foreach (ManagementObject mo in moc)
                        {

                            // There is no break, so with several instances the last one's value
                            // wins; any exception, such as a missing value, yields the cached
                            // fallback.
                            username = mo["UserName"].ToString();

                        }
                        moc = null;
                        mc = null;
                    }
                    catch
                    {
                        username = "unknow";
                    }
                    finally
                    {

                    }
                }
                return username;
            }
        }
        private static string systype = null;
        /// <summary>
        /// 系统类型
        /// </summary>
        public static string SysType
        {
            get
            {
                // Same null-only caching and last-instance rule as UserName.
                if (systype == null)
                {
                    try
                    {
                        ManagementClass mc = new ManagementClass("Win32_ComputerSystem");
                        ManagementObjectCollection moc = mc.GetInstances();
                        foreach (ManagementObject mo in moc)
                        {

                            systype = mo["SystemType"].ToString();

                        }
                        moc = null;
                        mc = null;
                    }
                    catch
                    {
                        systype = "unknow";
                    }
                    finally
                    {

                    }
                }
                return systype;
            }
        }
        /// <summary>
        /// 机器码
        /// </summary>
        public static string MachineCode
        {
            get
            {
                // Removes dashes, underscores and spaces, then uppercases; e.g. CpuID "ab-1" and
                // DiskID "X y_2" give "AB1XY2", and a failed part contributes "UNKNOW".
                return (CpuID + DiskID).Replace("-", "").Replace("_", "").Replace(" ", "").ToUpper();
            }
        }
        /// <summary>
        /// mac地址
        /// </summary>
        public static string MacAddress
        {
            get
            {

                // Not cached: every read runs a fresh query.
                try
                {
                    string MacAddress = "";
                    ManagementClass mc = new ManagementClass("Win32_NetworkAdapterConfiguration");
                    ManagementObjectCollection moc = mc.GetInstances();
                    foreach (ManagementObject mo in moc)
                    {
                        // Only the first adapter with IP enabled is used; if none matches, an
                        // empty string is returned.
                        if ((bool)mo["IPEnabled"])
                        {
                            MacAddress = mo["MacAddress"].ToString();
                            break;
                        }
                    }
                    moc = null;
                    mc = null;
                    return MacAddress;
                }
                catch
                {
                    return "unknow";
                }
                finally
                {

                }

            }
        }
    }
}

/*
 * Checks whether an SMS verification code may be sent and then records the send. SendValid first
 * resolves the target number, from a username if needed, and then applies a cache-wide burst
 * limit. It then requires an image captcha depending on a system parameter and refuses repeats to
 * the same number or IP within 120 seconds. Only after all checks pass does it compose and log the
 * message and store a DxSendInfo row.
 */
using System;
using System.Linq;
using SelveZa.cache;
using SelveZa.db;
using SelveZa.valdevel;
using SelveZa.valdevel.orm;
using SelveZa.log;
using SelveZa.util;

namespace SelveZa.action
{
    /// <summary>
    /// 短信接口
    /// </summary>
    public class DxSendAction : BaseAction
    {
        /// <summary>
        /// 发送有效性判断
        /// </summary>
        /// <param name="tel">手机号或用户名</param>
        /// <param name="ImgYzm">验证码</param>
        /// <param name="yzmId">发送短信函数  SYSPARAM 的id 一个</param>
        /// <param name="isUserName">是否是比较登录名</param>
        /// <returns></returns>
        public bool SendValid(string tel, string ImgYzm, int yzmId, bool isUserName)
        {
            if (string.IsNullOrEmpty(tel))
                throw new Exception("手机号不能为空！");
            tel = tel.Trim();
            // Input that is not a mobile number is treated as a login name when isUserName is set.
            // The tel of the matching dictuser row for the current Sid is used, and a missing row
            // becomes empty text, which raises the error.
            if (!StrValid.IsMobilePhoneNumber(tel))
            {
                if (isUserName)
                {
                    tel = ormDao.getDao().Es("select tel from dictuser where sid=? and username=?", SysConfigManage.CurrSid, tel) + "";
                    if (string.IsNullOrEmpty(tel))
                    {
                        throw new Exception("用户未绑定手机号!");
                    }
                }
                else
                {
                    throw new Exception("手机号格式错误！");
                }
            }

            //验证短信循环发送
            DxsendJs djs = CacheManage.Get<DxsendJs>("dx_sendNum");
            if (djs == null)
            {
                djs = new DxsendJs();
                djs.jsDate = DateTime.Now;
                djs.num++;
            }
            else
            {
                int secs = (int)(DateTime.Now - djs.jsDate).TotalSeconds;
                if (secs < 20)
                {
                    if (djs.num > 6)
                    {
                        throw new Exception("系统繁忙，请稍后再试...");
                    }
                    djs.num++;
                }
                else
                {
                    djs.jsDate = DateTime.Now;
                    djs.num = 1;
                }
            }
            // The counter is stored back only when no exception was thrown above, so rejected
            // attempts do not change it.
            CacheManage.Add("dx_sendNum", djs);

            string sendip = StringUtil.GetIPAddress();
            // The image captcha is demanded only when system parameter 1100 reads as 0.
            if (SysConfigManage.GetSParamInt(1100) == 0)
            {
                if (String.IsNullOrEmpty(ImgYzm))
                {
                    throw new Exception("请输入图文验证码！");
                }
                if (!WebTool.CheckImgYzm(ImgYzm))
                    throw new Exception("图文验证码错误，请重新输入！");
            }

            // Any stored send in the last 120 seconds to the same number, or from the same IP,
            // blocks this request.
            DxSendInfo bmd = ormDao.Get<DxSendInfo>("*", "sendDate>? and(tel=? or sendIp=?)", DateTime.Now.AddSeconds(-120), tel, sendip);
            if (bmd != null)
                throw new Exception("短信发送过于频繁，请稍后再试");

            //发送短信
            string yzm = DXLog.GetYzm(tel);
            string conten = "您的验证码为" + yzm + "，千万不要告诉别人！";
            // A positive yzmId selects a template parameter whose [yzm] marker is replaced with
            // the code. An empty template keeps the default text.
            if (yzmId > 0)
            {
                string content = SelveZa.valdevel.SysConfigManage.GetSParamStr(yzmId);
                if (!string.IsNullOrEmpty(content))
                    conten = content.Replace("[yzm]", yzm);
            }
            // The message is written to the SMS log before the DxSendInfo row is added.
            SelveZa.log.Log.DxWrite(tel, SysConfigManage.getConfig().orgcode + "", "SEND", conten);



            bmd = new DxSendInfo();
            bmd.sendId = null;
            bmd.sendIp = sendip;
            bmd.sendDate = DateTime.Now;
            bmd.Sid = SysConfigManage.CurrSid;
            bmd.tel = tel;
            bmd.Content = conten;
            ormDao.Add(bmd);
            return true;

        }
    }

    /// <summary>
    /// Cached burst counter: jsDate marks the start of the current 20-second window, and num counts
    /// the sends within it.
    /// </summary>
    public class DxsendJs
    {
        public DateTime jsDate;
        public int num;
    }
}

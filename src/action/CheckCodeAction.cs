/*
 * Generates a random four-character code, stores it in the session under CheckCode, and renders it
 * as an 80×30 JPEG with six light noise lines and darker characters, which is sent through
 * OutImage. The action asks for no database connection and returns false from IsValidRight for
 * every method.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using SelveZa.session;
using SelveZa.util;

namespace SelveZa.action
{
    /// <summary>
    /// 图片验证码：生成4位验证码存入会话 CheckCode（登录、短信发送时校验），并输出为jpeg图片。
    /// 调用：ClassName=SelveZa.action.CheckCodeAction.Img
    /// </summary>
    public class CheckCodeAction : BaseAction
    {
        /// <summary>
        /// The set has 32 characters; I, O, 0 and 1 do not appear.
        /// </summary>
        private const string Chars = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";

        public override bool IsValidRight(string Method)
        {
            return false;
        }

        public override DaoCreateType CtrateDaoType(string Method)
        {
            return DaoCreateType.No;
        }

        public void Img()
        {
            Random rd = new Random();
            char[] code = new char[4];
            for (int i = 0; i < code.Length; i++) code[i] = Chars[rd.Next(Chars.Length)];
            SessionManager.Set("CheckCode", new string(code));
            using (Bitmap bmp = new Bitmap(80, 30))
            using (Graphics g = Graphics.FromImage(bmp))
            using (Font font = new Font(FontFamily.GenericSansSerif, 15, FontStyle.Bold))
            using (MemoryStream ms = new MemoryStream())
            {
                g.Clear(Color.White);
                // Noise-line colour channels fall in 120–219, lighter than the text, whose red and
                // green stay below 100 and blue below 150.
                for (int i = 0; i < 6; i++)
                {
                    using (Pen pen = new Pen(Color.FromArgb(rd.Next(120, 220), rd.Next(120, 220), rd.Next(120, 220))))
                        g.DrawLine(pen, rd.Next(80), rd.Next(30), rd.Next(80), rd.Next(30));
                }
                for (int i = 0; i < code.Length; i++)
                {
                    using (Brush brush = new SolidBrush(Color.FromArgb(rd.Next(100), rd.Next(100), rd.Next(150))))
                        g.DrawString(code[i].ToString(), font, brush, 3 + i * 18, rd.Next(0, 6));
                }
                bmp.Save(ms, ImageFormat.Jpeg);
                OutImage(ms.ToArray());
            }
        }
    }
}

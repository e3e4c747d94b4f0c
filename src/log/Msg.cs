/*
 * A log queue entry: a timestamp, text and level, plus Tel, Temp and OrgCode, which NLog reads for
 * its Dx and DxUP entries.
 */
using System;
using System.Diagnostics;

namespace SelveZa.log
{
	/// <summary>
	/// Msg µÃÂ¿‡ £¨ √ø“ª∏ˆœ˚œ¢∂ºµ—»Î“ª∏ˆœ˚œ¢∂”¡–÷–£¨œ˚œ¢∂”¡–ª·∞¥’’∫·œÚµƒœ‘ æ∑µªÿ£¨±£ÃÈœ˚œ¢µƒ”≈œ»º∂
	/// </summary>
	public class Msg
	{
        public DateTime datetime { get; set; }
        /// <summary>
        /// ‰≥ˆ◊÷∑˚¥Æ
        /// </summary>
        public string text {get;set;}
        /// <summary>
        /// œ˚œ¢¿‡–Õ
        /// </summary>
        public MsgLevel type {get;set;}
        public string Tel { get; set; }
        public string Temp { get; set; }
        public string OrgCode { get; set; } 
        /// <summary>
        /// The parameterless form is a Debug entry with empty text, stamped with the current time.
        /// DxWrite and DxUpWrite fill in its fields afterwards.
        /// </summary>
        public Msg() : this("", MsgLevel.Debug) 
        { 
        }
        public Msg(string t , MsgLevel p) : this(DateTime.Now , t , p) 
        { 
        }

        public Msg(DateTime dt , string t , MsgLevel p)
        {
            datetime = dt;
			type = p;
			text = t;
        }
		/// <summary>
		/// ◊™ªªŒ™00õ.mm.ss.hhhh       tœ˚œ¢
		/// </summary>
		/// <returns></returns>
        public override string ToString()
        {
            // The date uses the invariant culture. NLog uses this text only to count bytes toward
            // the file size.
            return datetime.ToString(System.Globalization.CultureInfo.InvariantCulture) + "\t" + text + "\n";
        }
	}
}

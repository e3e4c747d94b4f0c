/*
 * Turns text into a CElement tree in two stages. parseElement trims each line, drops blank lines
 * and strips <!-- --> comments into a line list, then builds the root element, which pulls lines
 * through reload. reload and pro move a single cursor shared by every element built from this
 * instance, so elements take lines in document order and can hand one back. parse creates a fresh
 * instance, so each call starts at the first line.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace SelveZa.cdoc
{
    public class CDoc
    {
        /// <summary>
        /// Full-width comma, used throughout to split a line into property segments.
        /// </summary>
        public static readonly char FG = '，';

        private List<string> lines;
        int CurrIndex = 0;
        public CElement parseElement(string data) {
            lines = new List<string>();
            //去掉注释
            bool isNt = true;
            int ntIndex = -1;
            using (StringReader sr = new StringReader(data)) {
                while (true) {
                    string str = sr.ReadLine();
                    if (str == null)
                        break;
                    str = str.Trim();
                    if (string.IsNullOrEmpty(str))
                        continue;
                    else
                    {
                        if (isNt)
                        {
                            ntIndex = str.IndexOf("<!--");
                            if (ntIndex < 0 & isNt)
                            {
                                lines.Add(str);
                            }
                            else {
                                // A comment closed on the same line hides nothing after it.
                                isNt = str.IndexOf("-->", ntIndex) > 0;
                                // Text before the marker is kept only if the marker is not at the
                                // start of the trimmed line. "a<!--x" keeps "a" and, having no
                                // "-->", starts skipping the lines after it.
                                if (ntIndex > 0)
                                {
                                    lines.Add(str.Substring(0, ntIndex));
                                }
                            }
                        }
                        else
                        {
                            ntIndex = str.IndexOf("-->");
                            // Inside a comment, lines are dropped until one holds "-->". Text
                            // after the marker is kept, so "y-->b" keeps "b".
                            if (ntIndex >= 0) {
                                isNt = true;
                                if (ntIndex + 3 < str.Length)
                                {
                                    lines.Add(str.Substring(ntIndex+3));
                                }
                            } 
                        }
                    }
                }
            }
            CElement el = new CElement(this);
            return el;
        }
        /// <summary>
        /// Returns the next line and advances, or returns null once every line is consumed.
        /// </summary>
        public string reload() {
            if (CurrIndex < lines.Count)
            {
                CurrIndex++;
                return lines[CurrIndex - 1];
            }
            else
                return null;
        }
        /// <summary>
        /// Steps back one, so the next reload returns the line just read again.
        /// </summary>
        public void pro() {
            CurrIndex--;
        }
        public static CElement parse(string data) {
            CDoc cd = new CDoc();
            return cd.parseElement(data);
        }
    }
}

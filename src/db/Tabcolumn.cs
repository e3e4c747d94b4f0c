/*
 * Holds a column's name, CLR type name and default as text for GetTableColumns.
 */
using System;

namespace SelveZa.db
{
    public class Tabcolumn
    {
        public String Name { get; set; }

        public String Type { get; set; }

        public String Def { get; set; }
    }
}

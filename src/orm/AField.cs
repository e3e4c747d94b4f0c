/*
 * Describes one property for the mapping layer: a column name and a display name, four on/off
 * flags, a length, a Reg string with its RegMsg text, and a Min/Max pair. Each setting is a plain
 * field behind a property with no checks, so any combination can be set. Named arguments left
 * unset keep the field initializers' defaults.
 */
namespace SelveZa.orm
{
    using System;

    /// <summary>
    /// AllowMultiple=false lets each property carry at most one AField, and a second one on the
    /// same property fails to compile.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple=false)]
    public class AField : Attribute
    {
        /// <summary>
        /// Strings start empty rather than null, so reading FieldName, Name, Reg or RegMsg on an
        /// attribute that never set them yields "" and not null.
        /// </summary>
        private string fieldName = "";
        private string name = "";
        /// <summary>
        /// All four flags start true, so a bare [AField] marks the property as FindDisplay,
        /// IsUpdate, IsRepeat and IsNull.
        /// </summary>
        private bool findDisplay = true;
        private bool isUpdate = true;
        private bool isRepeat = true;
        /// <summary>
        /// Length is 100 unless it is set; for example, [AField(Length=20)] makes it 20.
        /// </summary>
        private int length = 100;
        private bool isNull = true;
        private string reg = "";
        private string regMsg = "";
        /// <summary>
        /// Min and Max both start at 0, so an unset pair reads the same as an explicit Min=0,
        /// Max=0.
        /// </summary>
        private int min = 0;
        private int max = 0;

        public string FieldName
        {
            get
            {
                return this.fieldName;
            }
            set
            {
                this.fieldName = value;
            }
        }

        public string Name
        {
            get
            {
                return this.name;
            }
            set
            {
                this.name = value;
            }
        }

        public bool FindDisplay
        {
            get
            {
                return this.findDisplay;
            }
            set
            {
                this.findDisplay = value;
            }
        }

        public bool IsUpdate
        {
            get
            {
                return this.isUpdate;
            }
            set
            {
                this.isUpdate = value;
            }
        }

        public bool IsRepeat
        {
            get
            {
                return this.isRepeat;
            }
            set
            {
                this.isRepeat = value;
            }
        }

        public int Length
        {
            get
            {
                return this.length;
            }
            set
            {
                this.length = value;
            }
        }

        public bool IsNull
        {
            get
            {
                return this.isNull;
            }
            set
            {
                this.isNull = value;
            }
        }

        public string Reg
        {
            get
            {
                return this.reg;
            }
            set
            {
                this.reg = value;
            }
        }

        public string RegMsg
        {
            get
            {
                return this.regMsg;
            }
            set
            {
                this.regMsg = value;
            }
        }

        public int Min
        {
            get
            {
                return this.min;
            }
            set
            {
                this.min = value;
            }
        }

        public int Max
        {
            get
            {
                return this.max;
            }
            set
            {
                this.max = value;
            }
        }
    }
}

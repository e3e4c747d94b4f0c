/*
 * Plain record tagged ATable("UserInfo"). Each of its nine properties reads and writes its own
 * private field, with no checks, no conversions and no AField attributes.
 */
namespace SelveZa.sysorm
{
    using SelveZa.orm;

    [ATable("UserInfo")]
    public class UserInfo
    {
        /// <summary>
        /// Id and Flag default to 0, and the seven string fields default to null until they are
        /// assigned.
        /// </summary>
        private int id;
        private string userName;
        /// <summary>
        /// Pwd keeps exactly the string it is given; nothing in this class hashes, trims or encodes
        /// it.
        /// </summary>
        private string pwd;
        private string xname;
        private string sex;
        private string telNum;
        private string qq;
        private string email;
        private int flag;

        public int Id
        {
            get
            {
                return this.id;
            }
            set
            {
                this.id = value;
            }
        }

        /// <summary>
        /// UserName and the other string properties accept null and empty values alike, and nothing
        /// here enforces length or format.
        /// </summary>
        public string UserName
        {
            get
            {
                return this.userName;
            }
            set
            {
                this.userName = value;
            }
        }

        public string Pwd
        {
            get
            {
                return this.pwd;
            }
            set
            {
                this.pwd = value;
            }
        }

        public string Xname
        {
            get
            {
                return this.xname;
            }
            set
            {
                this.xname = value;
            }
        }

        public string Sex
        {
            get
            {
                return this.sex;
            }
            set
            {
                this.sex = value;
            }
        }

        public string TelNum
        {
            get
            {
                return this.telNum;
            }
            set
            {
                this.telNum = value;
            }
        }

        public string Qq
        {
            get
            {
                return this.qq;
            }
            set
            {
                this.qq = value;
            }
        }

        public string Email
        {
            get
            {
                return this.email;
            }
            set
            {
                this.email = value;
            }
        }

        /// <summary>
        /// Flag is a bare int with no range or allowed-values check, so any int, including a
        /// negative one, can be stored.
        /// </summary>
        public int Flag
        {
            get
            {
                return this.flag;
            }
            set
            {
                this.flag = value;
            }
        }
    }
}

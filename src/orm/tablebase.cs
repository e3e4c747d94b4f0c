/*
 * Turns attributed classes into table access. TabObjFactory reads a type's ATable and AField
 * attributes once into a cached TableObjInfo. ObjDao and ObjDao<T> load that metadata into the
 * TableDao they extend, and ObjDaoUtil builds parameters and filter text from it for save, update,
 * delete and find. Results come back as a DataTable, which getObj turns into one new object per
 * row through setObjValue. The first property returned by reflection serves as the key value in
 * update, del(obj) and the IsAdd branch of save.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Text;
using System.Data;
using SelveZa.db;

namespace SelveZa.orm
{

    /// <summary>
    /// Reflected metadata for one mapped type, built and cached by TabObjFactory.getTableObjInfo
    /// and shared by every DAO for that type.
    /// </summary>
    public class TableObjInfo
    {
        /// <summary>
        /// 界面显示的表字段和列名。
        /// </summary>
        public Dictionary<string, string> List;
        /// <summary>
        /// 字段信息集合。。
        /// </summary>
        public FieldInfo[] Fileds;
        /// <summary>
        /// 重复的索引。
        /// </summary>
        public int[] RepeatIndex;
        /// <summary>
        /// 表结构。
        /// </summary>
        public ATable Table = null;
        /// <summary>
        /// 对象类型。
        /// </summary>
        public Type ObjectType = null;
        /// <summary>
        /// List starts empty and the factory fills it with displayed columns; the factory also sets
        /// Fileds, RepeatIndex, Table and ObjectType.
        /// </summary>
        public TableObjInfo()
        {
            List = new Dictionary<string, string>();
        }


    }




    /// <summary>
    /// Non-generic DAO that works with boxed objects of the mapped type; each public call passes
    /// its cached metadata to ObjDaoUtil.
    /// </summary>
    public class ObjDao : TableDao
    {
        private TableObjInfo info;

        /// <summary>
        /// Copies the table name, key column and IsAdd flag from the cached metadata into the
        /// inherited TableDao fields before initTableDao is called.
        /// </summary>
        public ObjDao(Type T)
        {
            info = TabObjFactory.getTableObjInfo(T);
            tableName = info.Table.Table;
            key = info.Table.Key;
            isAdd = info.Table.IsAdd;
            initTableDao();
        }
        /// <summary>
        /// A short class name only resolves once that type has been loaded through the Type
        /// overload; any other name goes to Type.GetType, which throws when it cannot resolve the
        /// name.
        /// </summary>
        public ObjDao(string TName)
        {
            info = TabObjFactory.getTableObjInfo(TName);
            tableName = info.Table.Table;
            key = info.Table.Key;
            isAdd = info.Table.IsAdd;
            initTableDao();
        }
        public int save(object obj)
        {
            return ObjDaoUtil.save(this, info, obj);
        }
        public int update(object obj)
        {
            return ObjDaoUtil.update(this, info, obj);
        }
        public bool del(int id)
        {
            return ObjDaoUtil.del(this, info, id);
        }
        public bool del(object obj)
        {
            return ObjDaoUtil.del(this,info, obj);
        }
        public DataTable find(string w, int startRow, int maxRow)
        {
            return ObjDaoUtil.find(this,info, w, startRow, maxRow);
        }
        public DataTable find()
        {
            return find("",-1,0);
        }
        public DataTable find(string w)
        {
            return find(w, -1, 0);
        }
        /// <summary>
        /// Runs the query and builds one object per row; an empty result gives an empty list, not
        /// null.
        /// </summary>
        public IList Find(string w, int startRow, int maxRow)
        {
            DataTable dt= find(w, startRow, maxRow);
            return getObj(dt);
        }
        public IList Find(string w)
        {
            DataTable dt = find(w);
            return getObj(dt);
        }
        public IList Find()
        {
            DataTable dt = find();
            return getObj(dt);
        }
        /// <summary>
        /// 获取一个主键符合的对象。
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public object Get(int id)
        {
            // Builds an unquoted filter such as Pid=5 from the key column name, and returns null
            // when no row matches.
            IList li=Find(info.Table.Key + "=" + id);
            if (li != null && li.Count > 0) return li[0];
            return null;
        }
        /// <summary>
        /// 获取一个符合条件的对象。
        /// </summary>
        /// <param name="w"></param>
        /// <returns></returns>
        public object Get(string w)
        {
            // Asks for one row from offset 0, so only the first match is read.
            IList li = Find(w, 0, 1);
            if (li != null && li.Count > 0) return li[0];
            return null;
        }
        /// <summary>
        /// Adds " where " unless the text already contains "where " anywhere, so "name=?" becomes
        /// "select count(*) from T where name=?"; any exception from the query is reported as
        /// false.
        /// </summary>
        public bool Exits(string w, params object[] obj){
		        if(!w.ToLower().Contains("where ")) w=" where "+w;
		        try{
			        return Dao.Exits("select count(*) from "+info.Table.Table+w,obj);
		        }catch{
			        return false;
		        }
        }
        /// <summary>
        /// 把Dt转成对象列表类型。
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        public IList getObj(DataTable dt)
        {
            // Each element is a fresh instance of info.ObjectType, so that type needs a public
            // parameterless constructor.
            IList li = new ArrayList();
            if (dt != null && dt.Rows.Count> 0)
            {
                DataColumnCollection cs = dt.Columns;
                foreach (DataRow r in dt.Rows)
                {
                    object obj = Activator.CreateInstance(info.ObjectType);
                    ObjDaoUtil.setObjValue(r, info, cs, obj);
                    li.Add(obj);
                }
            }
            return li;
        }
    }

    /// <summary>
    /// Static helpers shared by both DAO classes; each one takes the DAO to run on and the type
    /// metadata to build columns and filters from.
    /// </summary>
    public class ObjDaoUtil
    {
        /// <summary>
        /// 保存对象：如果IsAdd 主键自增[将主键Set进对象]。
        /// ！ 添加属性标签AField,的IsRepeat属性，如果是false，则判断列是否有值。
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static int save(TableDao dao,TableObjInfo info, object obj)
        {
            // The table check, which can create the table before the insert, runs only when
            // className contains SQLiteDB after its first character.
            if(dao.Dao.className.IndexOf("SQLiteDB")>0){//说明是SQLite，先检查表是否create
                 CheckSqliteTable(dao,info);
            }   
            // The same parameter list is reused for the duplicate check and the insert, so it is
            // cleared first.
            dao.clearParam();
            int i ;
            //判断列值重已有的。
            if (info.RepeatIndex != null)
            {
                // Collects each non-repeatable field's value as a parameter and its display name
                // in brackets, such as "[名称][Action]", for the error message.
                string a = "";
                foreach (int p in info.RepeatIndex)
                {
                    FieldInfo f = info.Fileds[p];
                    Object fVal = f.Property.GetValue(obj, null);
                    dao.addParam(f.FieldName, fVal);
                    a += "[" + f.Name + "]";
                }
                // If isHave reports a match for those values, the save stops with an exception
                // before anything is written.
                if (dao.isHave())
                {
                    throw new Exception(a + "不允许重复！");
                }
                dao.clearParam();
            }
            // Null values are left out, but value-type properties are boxed and never null, so an
            // unset Int32 key is sent as 0.
            foreach (FieldInfo f in info.Fileds)
            {
                Object fVal = f.Property.GetValue(obj, null);
                if (fVal != null)
                {
                    dao.addParam(f.FieldName, fVal);
                }
            }
            i = dao.save();
            // With an auto-increment key, the value save returns is written into the first
            // property, which must therefore be the key and accept an int.
            if (info.Table.IsAdd)
            {
                info.Fileds[0].Property.SetValue(obj, i, null);
            }
            return i;
        }


        /// <summary>
        /// Probes the table with select count(*); only a null result leads to building and running
        /// CREATE TABLE IF NOT EXISTS.
        /// </summary>
        public static void CheckSqliteTable(TableDao dao, TableObjInfo info)
        {
            
            ATable Table = info.Table;
            object t = dao.Dao.Es("select count(*) from " + info.Table.Table);
            if (t != null)
            {
                
            }
            else
            {
                
                StringBuilder str = new StringBuilder();
                str.Append("CREATE TABLE IF NOT EXISTS ");
                str.Append(Table.Table);
                str.Append(" ( ");
                if (!string.IsNullOrEmpty(Table.Key))
                {
                    if (Table.IsAdd)
                    {
                        // An auto-increment key becomes INTEGER PRIMARY KEY AUTOINCREMENT and any
                        // other key becomes TEXT PRIMARY KEY; the other columns get no declared
                        // type, which SQLite accepts.
                        str.Append("\"" + Table.Key + "\" INTEGER PRIMARY KEY AUTOINCREMENT,");
                    }
                    else
                    {
                        str.Append("\"" + Table.Key + "\" TEXT PRIMARY KEY,");
                    }
                }

                foreach (FieldInfo f in info.Fileds)
                {
                    // Skips the key column, compared without case, because it was already written;
                    // key id with fields id and name gives ( "id" INTEGER PRIMARY KEY
                    // AUTOINCREMENT,"name" ).
                    if (!f.FieldName.ToLower().Equals(Table.Key.ToLower()))
                    {
                        str.Append("\"").Append(f.FieldName);
                        str.Append("\",");
                    }
                }
                // Drops the trailing comma left by the last column.
                str.Length = str.Length - 1;
                str.Append(" )");
                dao.Dao.En(str.ToString());
            }
        }



        /// <summary>
        /// 更新对象：按主键更新。
        /// </summary>
        public static int update(TableDao dao, TableObjInfo info, object obj)
        {
            int r;
            dao.clearParam();
            foreach (FieldInfo f in info.Fileds)
            {
                Object fVal = f.Property.GetValue(obj, null);
                // Only non-null fields whose attribute allows both update and repeat are set, so
                // update never changes fields marked IsRepeat = false.
                if (fVal != null && f.Field.IsUpdate && f.Field.IsRepeat)
                {
                    dao.addParam(f.FieldName, fVal);
                }
            }
            // The key's type name decides the filter form: with System.String, "String" is found
            // at index 7, so the key goes as a ? parameter, while other keys are written straight
            // in, as in Pid=5.
            if (info.Fileds[0].Property.PropertyType.ToString().IndexOf("String") > 0)
            {
                r = dao.update(info.Table.Key + "=?", info.Fileds[0].Property.GetValue(obj, null));
                return r;
            }
            else
            {
                r = dao.update(info.Table.Key + "=" + info.Fileds[0].Property.GetValue(obj, null)); 
                return r;
            }
        }
        public static bool del(TableDao dao, TableObjInfo info, int id)
        {
            dao.clearParam();
            return dao.del(info.Table.Key + "=" + id);
        }
        public static bool del(TableDao dao, TableObjInfo info, object obj)
        {
            dao.clearParam();
            // Deletes by the first property's value, passed as a ? parameter.
            return dao.del(info.Table.Key + "=?", info.Fileds[0].Property.GetValue(obj, null));
        }
       
        public static DataTable find(TableDao dao, TableObjInfo info,string w, int startRow, int maxRow)
        {
            DataTable t = null;
            // A non-blank filter gets " where " in front unless DaoUtil.startContainWhere says it
            // already has one, so "name='a'" becomes " from T  where name='a'".
            if (w.Trim().Length > 0)
            {
                if (!DaoUtil.startContainWhere(w))
                {
                    w = " where " + w;
                }
            }
            dao.addList(info.List);

            // A negative startRow means no paging; otherwise startRow and maxRow go to the paged
            // find.
            if (startRow< 0)
                t = dao.find(" from " + info.Table.Table + " " + w);
            else
                t = dao.find(" from " + info.Table.Table + " " + w, startRow, maxRow);
            // Clears the parameters after the query so they don't carry into the next call.
            dao.clearParam();
            return t;
        }
        /// <summary>
        /// Same as the overload above, but param is passed through to the query for its ?
        /// placeholders.
        /// </summary>
        public static DataTable find(TableDao dao, TableObjInfo info, string w, int startRow, int maxRow, object[] param)
        {
            DataTable t = null;
            if (w.Trim().Length > 0)
            {
                if (!DaoUtil.startContainWhere(w))
                {
                    w = " where " + w;
                }
            }
            dao.addList(info.List);

            if (startRow < 0)
                t = dao.find(" from " + info.Table.Table + " " + w, param);
            else
                t = dao.find(" from " + info.Table.Table + " " + w, startRow, maxRow, param);
            dao.clearParam();
            return t;
        }
        /// <summary>
        /// 把Dt一行传的对象值上。
        /// </summary>
        /// <param name="r"></param>
        /// <param name="info"></param>
        /// <param name="cs"></param>
        /// <param name="obj"></param>
        public static void setObjValue(DataRow r, TableObjInfo info, DataColumnCollection cs, object obj)
        {
            // Each field is read from the column named by FieldName, or failing that by its
            // display Name; a missing column or DBNull leaves the property unchanged.
            foreach (FieldInfo f in info.Fileds)
            {
                Object t = null;
                 if (cs.Contains(f.FieldName))
                {
                    t = r[f.FieldName];
                }
                else if (cs.Contains(f.Name))
                {
                    t = r[f.Name];
                }
                if (t!=null && t != DBNull.Value)
                {
                    // ObjItem converts the raw value using the property type's short name, such as
                    // Int32 or String.
                    f.Property.SetValue(obj, new ObjItem(t).getValue(f.Property.PropertyType.Name), null);
                }
            }
        }
        
        
    }




    /// <summary>
    /// Typed DAO over the metadata of T, with extra overloads that pass query parameters and
    /// helpers that map a DataTable supplied by the caller.
    /// </summary>
    public class ObjDao<T> : TableDao
    {
        private TableObjInfo info;
        /// <summary>
        /// Uses the given Dao and copies its IsTx flag after initTableDao has run.
        /// </summary>
        public ObjDao(Dao _dao)
        {
            info = TabObjFactory.getTableObjInfo(typeof(T));
            tableName = info.Table.Table;
            key = info.Table.Key;
            isAdd = info.Table.IsAdd;
            this.Dao = _dao;
            initTableDao();
            this.isTx = _dao.IsTx;
        }
        public ObjDao()
        {
            info = TabObjFactory.getTableObjInfo(typeof(T));
            tableName = info.Table.Table;
            key = info.Table.Key;
            isAdd = info.Table.IsAdd;
            initTableDao();
        }


        /// <summary>
        /// Calls base(true) and sets ConnQd and ConnStr before initTableDao is called.
        /// </summary>
        public ObjDao(string ConnQd,string ConnStr): base(true)
        {//新连接
            info = TabObjFactory.getTableObjInfo(typeof(T));
            tableName = info.Table.Table;
            key = info.Table.Key;
            isAdd = info.Table.IsAdd;
            this.ConnQd = ConnQd;
            this.ConnStr = ConnStr;
            initTableDao();

        }


        /// <summary>
        /// Passes init through to initTableDao(init) instead of making the parameterless call.
        /// </summary>
        public ObjDao(bool init)
        {
            info = TabObjFactory.getTableObjInfo(typeof(T));
            tableName = info.Table.Table;
            key = info.Table.Key;
            isAdd = info.Table.IsAdd;
            initTableDao(init);
        }
        public int save(T obj)
        {
            return ObjDaoUtil.save(this, info, obj);
        }
        public int update(T obj)
        {
            return ObjDaoUtil.update(this, info, obj);
        }
        public bool del(int id)
        {
            return ObjDaoUtil.del(this, info, id);
        }
        public bool del(T obj)
        {
            return ObjDaoUtil.del(this, info, obj);
        }
        public DataTable find(string w, int startRow, int maxRow)
        {
            return ObjDaoUtil.find(this, info, w, startRow, maxRow);
        }
        public DataTable find(string w, int startRow, int maxRow, object[] param)
        {
            return ObjDaoUtil.find(this, info, w, startRow, maxRow,param);
        }
        public DataTable find()
        {
            return find("", -1, 0);
        }
        public DataTable find(string w)
        {
            return find(w, -1, 0);
        }
        public IList<T> Find(string w, int startRow, int maxRow)
        {
            DataTable dt = find(w, startRow, maxRow);
            return getObj(dt);
        }

        public IList<T> Find(string w, int startRow, int maxRow,object[] param)
        {
            DataTable dt = find(w, startRow, maxRow,param);
            return getObj(dt);
        }

        public bool Exits(string w, params object[] obj)
        {
            if (!w.ToLower().Contains("where ")) w = " where " + w;
            try
            {
                return Dao.Exits("select count(*) from " + info.Table.Table + w, obj);
            }
            catch
            {
                return false;
            }
        }

        public IList<T> Find(string w)
        {
            DataTable dt = find(w);
            return getObj(dt);
        }

        public IList<T> Find(string w,object[] param)
        {
            DataTable dt = find(w, -1, 0, param);
            return getObj(dt);
        }
        public IList<T> Find()
        {
            DataTable dt = find();
            return getObj(dt);
        }
        /// <summary>
        /// 获取一个主键符合的对象。
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public T Get(int id)
        {
            IList<T> li = Find(info.Table.Key + "=" + id);
            if (li != null && li.Count > 0) return li[0];
            return default(T);
        }
        /// <summary>
        /// 获取一个符合条件的对象。
        /// </summary>
        /// <param name="w"></param>
        /// <returns></returns>
        public T Get(string w)
        {
            // Unlike the non-generic Get, this reads all matching rows without paging and returns
            // the first, or default(T) when there are none.
            IList<T> li = Find(w, -1, 0);
            if (li != null && li.Count > 0) return li[0];
            return default(T);
        }

        public T Get(string w,object[] param)
        {
            IList<T> li = Find(w, -1, 0,param);
            if (li != null && li.Count > 0) return li[0];
            return default(T);
        }
        /// <summary>
        /// 把Dt转成对象列表类型。
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        public IList<T> getObj(DataTable dt)
        {
            // Activator.CreateInstance<T> needs a public parameterless constructor on T; a null or
            // empty table gives an empty list.
            IList<T> li = new List<T>();
            if (dt != null && dt.Rows.Count > 0)
            {
                DataColumnCollection cs = dt.Columns;
                foreach (DataRow r in dt.Rows)
                {
                    T obj = Activator.CreateInstance<T>();
                    ObjDaoUtil.setObjValue(r, info, cs, obj);
                    li.Add(obj);
                }
            }
            return li;
        }

        public IList<T> GetList(DataTable dt)
        {
            return getObj(dt);
        }

        public T Get(DataTable dt)
        {
            IList<T> li =getObj(dt);
            if (li != null && li.Count > 0) return li[0];
            return default(T);
        }
    }


    /// <summary>
    /// Builds and caches a TableObjInfo per Type, and remembers each Type by its short name so the
    /// string overload can find it later.
    /// </summary>
    public class TabObjFactory
    {
        private static Hashtable BufferedInfos = new Hashtable();
        private static Hashtable BufferedTName = new Hashtable();

        public static TableObjInfo getTableObjInfo(Type objType)
        {

            if (objType == null)
            {
                throw new ArgumentNullException("objType");
            }
            else
            {
                // Returns the cached metadata when this type was seen before, so the attributes
                // are read only once per type.
                TableObjInfo tableobj = (TableObjInfo)BufferedInfos[objType];
                if (tableobj != null)
                {
                    return tableobj;
                }
            }

            // Without an ATable attribute, the table is named after the class, so QInfo maps to
            // QInfo.
            ATable t = (ATable)System.Attribute.GetCustomAttribute(objType, typeof(ATable));
            if (t == null)
            {
                t = new ATable(objType.Name);
            }
            TableObjInfo objInfo = new TableObjInfo();
            objInfo.ObjectType = objType;
            objInfo.Table = t;
            ArrayList fs = new ArrayList();
            ArrayList il = new ArrayList();
            int i = 0;//找到这个列的index
            // Indexes follow the order in which reflection returns public instance properties, and
            // RepeatIndex and Fileds[0] depend on that order.
            foreach (System.Reflection.PropertyInfo p in objType.GetProperties(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance))
            {//读取类针对的属性信息。
                AField fie = (AField)System.Attribute.GetCustomAttribute(p, typeof(AField));
                if (fie == null)
                {
                    fie = new AField();
                }
                FieldInfo f = new FieldInfo();
                f.Property = p;
                // An empty FieldName or Name falls back to the property name, and the fallback is
                // also written into the attribute object, so f.Field sees it.
                if (fie.FieldName.Length > 0) 
                    f.FieldName = fie.FieldName;
                else
                {
                    fie.FieldName = p.Name;
                    f.FieldName = p.Name;
                }
                f.IsDisPlay = fie.FindDisplay;
                
                if (fie.Name.Length > 0)
                {
                    f.Name = fie.Name;
                }
                else
                {
                    f.Name = p.Name;
                    fie.Name = p.Name;
                }
                f.IsKey = f.FieldName.Equals(objInfo.Table.Key);
                if (f.IsDisPlay)
                {
                    // Displayed fields go into List keyed by column name; two displayed properties
                    // with the same column name make Dictionary.Add throw.
                    objInfo.List.Add(f.FieldName, f.Name);
                }
                f.Field = fie;
                // Records the index of each field flagged IsRepeat = false, which save then checks
                // for duplicates.
                if (!fie.IsRepeat)
                {
                    il.Add(i);
                }

                fs.Add(f);
                i = i + 1;
            };
            objInfo.Fileds = (FieldInfo[])fs.ToArray(typeof(FieldInfo));
            int[] ri = (int[])il.ToArray(typeof(int));
            // RepeatIndex stays null when no field is flagged, so save skips the duplicate check.
            if (ri.Length > 0) objInfo.RepeatIndex = ri; else objInfo.RepeatIndex = null;
            BufferedInfos[objType] = objInfo;

            // A later type with the same short name replaces this entry.
            BufferedTName[objType.Name] = objType;

            return objInfo;

        }

        public static TableObjInfo getTableObjInfo(String name)
        {
            // Otherwise the name must be one Type.GetType can resolve, such as a
            // namespace-qualified name; passing true makes it throw when the type is missing.
            if (BufferedTName.ContainsKey(name)) return getTableObjInfo(BufferedTName[name] as Type);
            Type t = Type.GetType(name, true);
            return getTableObjInfo(t);
        }

    }



}

/*
 * Runs a named method on an action object chosen by class name. Exe resolves the class and method,
 * picks a connection and transaction mode from the action, and calls run. run fills the action's
 * context, checks login and rights, then calls init, the method and end by reflection. Arguments
 * are bound by parameter name from the dictionary: simple values are converted, objects of the
 * exact type pass through, other values are parsed as JSON, and missing objects are built from
 * flat fields. On success Exe commits the main DAO and any extra transactional DAOs; on an
 * exception it rolls them back and rethrows.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Reflection;
using System.Diagnostics;
using SelveZa.db;
using SelveZa.util;
using SelveZa.valdevel;
using SelveZa.valdevel.right;
using SelveZa.log;
namespace SelveZa.action
{
    /// <summary>
    /// 核心执行
    /// </summary>
    public class EveAction
    {
        /// <summary>
        /// obj, type, bs and ClassName hold the state of the latest Exe call; the public ExeMethod
        /// reuses them, so it only works after Exe has run on this instance.
        /// </summary>
        object obj;
        Type type;
        BaseAction bs;
        /// <summary>
        /// When set, Exe runs on this DAO and does no commit, rollback, after-filter or disposal,
        /// so the caller owns the transaction.
        /// </summary>
        private Dao currDao = null;
        string ClassName;
        /// <summary>
        /// 外部设置dao
        /// 只是做为Nset等方法的连接使用
        /// </summary>
        public void SetDao(Dao d)
        {
            this.currDao = d;
        }
        public BaseAction getAction()
        {
            return bs;
        }
        /// <summary>
        /// 运行方法
        /// </summary>
        /// <param name="param">所有组件参数</param>
        /// <param name="username">用户名</param>
        /// <param name="pwd">密码</param>
        /// <param name="sql">执行</param>
        /// <returns>返回运行值</returns>
        public object Exe(Dictionary<string, object> param, string username, string pwd, string sql, object[] arrayParams, out string msg)
        {
            // Raises an exception for a missing or empty ClassName and for a class that does not
            // derive from BaseAction. Otherwise it returns the invoked method's result, which an
            // after-filter may replace.
            msg = "";
            if (!param.ContainsKey("ClassName"))
            {
                throw new Exception("无效类型参数！");
            }
            ClassName = param["ClassName"].ToString();
            if (String.IsNullOrEmpty(ClassName)) throw new Exception("类型参数不能为空！");
            // With no method name given, ClassName carries it as its last dotted segment:
            // "A.B.save" becomes class "A.B" and method "save". A name with no dot makes the
            // second Substring get a length of -1, which throws.
            if (String.IsNullOrEmpty(sql))
            {
                sql = ClassName.Substring(ClassName.LastIndexOf('.') + 1);
                ClassName = ClassName.Substring(0, ClassName.LastIndexOf('.'));
            }
            // The filter gets the full "Class.method" name before the action object is created.
            MgcFiterManage.Fiter(param, ClassName + "." + sql);
            obj = TypeFactory.NewObject(ClassName);
            if (obj == null)
            {
                throw new Exception(ClassName + "无效");
            }
            if (obj is BaseAction)
            {
                bs = obj as BaseAction;
                // The action decides the DAO mode and the connection per method. The action's own
                // connection wins, then the "DB_Conn" parameter, then "DbDefault"; FlowAction, for
                // example, always yields "VISDB".
                DaoCreateType dtype = bs.CtrateDaoType(sql);
                string DB_Conn = bs.getDbConn(sql);
                if (String.IsNullOrEmpty(DB_Conn))
                {
                    if (param.ContainsKey("DB_Conn"))
                    {
                        DB_Conn = param["DB_Conn"] + "";
                    }
                    if (String.IsNullOrEmpty(DB_Conn))
                    {
                        DB_Conn = "DbDefault";
                    }
                }
                if (currDao == null)
                {
                    Dao dao = null;
                    if (dtype == DaoCreateType.Transaction)
                    {
                        dao = new Dao(DB_Conn);
                        dao.Begin();
                    }
                    else if (dtype == DaoCreateType.NoTransaction)
                    {
                        dao = new Dao(DB_Conn);
                    }
                    else
                        dao = new Dao(true);//没有会话
                    List<OrmDao> TxDaoList = null;
                    // The using block disposes the main DAO on every path, including after a
                    // rollback and rethrow.
                    using (dao)
                    {
                        try
                        {
                            object obj = run(dao, param, arrayParams, sql);
                            //后台拦截器做处理
                            string actionName = ClassName + "." + sql;
                            // The ORM DAOs are read only after run, because the action may have
                            // opened extra ones while running; the catch block reads them again
                            // because this line is skipped when run throws.
                            TxDaoList = bs.getOrmDaos();
                            if (ActionFilterManage.ContainsAfter(actionName))
                            {
                                // A non-null result from the after-filter replaces the method's
                                // result; a null result keeps the original.
                                object tempObj = ActionFilterManage.AfterFilter(param, actionName, obj);
                                if (tempObj != null)
                                {
                                    obj = tempObj;
                                }
                            }
                            // The main DAO is committed before the extra DAOs. Only extra DAOs
                            // whose IsTx is set are committed here or rolled back in the catch
                            // block.
                            if (dtype == DaoCreateType.Transaction)
                                dao.Submit();
                            //提交其它事务
                            if (TxDaoList != null && TxDaoList.Count > 0)
                            {
                                foreach (OrmDao daot in TxDaoList)
                                {
                                    if (daot.getDao().IsTx)
                                    {
                                        daot.getDao().Submit();
                                    }
                                }
                            }
                            return obj;
                        }
                        catch (Exception ex)
                        {
                            TxDaoList = bs.getOrmDaos();
                            // The error and its direct inner exception are logged before rolling
                            // back. Rollback only happens in Transaction mode, since the other
                            // modes never began a transaction.
                            Log.WriteLogs(ex);
                            if (ex.InnerException != null)
                            {
                                Log.WriteLogs(ex.InnerException);
                            }
                            if (dtype == DaoCreateType.Transaction)
                            {
                                dao.Rollback();
                            }
                            if (TxDaoList != null && TxDaoList.Count > 0)
                            {
                                foreach (OrmDao daot in TxDaoList)
                                {
                                    if (daot.getDao().IsTx)
                                    {
                                        daot.getDao().Rollback();
                                    }
                                }
                            }
                            throw ex;
                        }
                        finally
                        {
                            // Every extra ORM DAO is disposed whether the call succeeded or
                            // failed. A failing Dispose is swallowed so the remaining DAOs are
                            // still disposed and the original result or exception is kept.
                            if (TxDaoList != null && TxDaoList.Count > 0)
                            {
                                foreach (OrmDao daot in TxDaoList)
                                {
                                    try
                                    {
                                        daot.Dispose();
                                    }
                                    catch
                                    {
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    // On an external DAO the result is returned without after-filters or commits.
                    object obj = run(currDao, param, arrayParams, sql);
                    return obj;
                }
            }
            else
            {
                throw new Exception("请继承BaseAction类实现业务逻辑！");
            }
        }
        private object run(Dao dao, Dictionary<string, object> param, object[] arrayParams, string sql)
        {
            // Each call rebinds the action's DAO, a new OrmDao, the positional arguments and a
            // YDict built from the parameters, so nothing carries over from an earlier call.
            bs.dao = dao;
            bs.ormDao = new OrmDao(dao, bs);
            bs.ArrayParams = arrayParams;
            bs.Param = new YDict(param);
            //如果传值了，就表示要检测程序操作的内容
            if (param.ContainsKey("AllowEditFiled"))
            {
                bs.IsCheckEditFiled = true;
                bs.AllowEditFiled = param["AllowEditFiled"] + "";
            }
            else
            {
                bs.IsCheckEditFiled = false;
            }
            //是否登录
            SelveZa.orm.LoginSys ls = null;
            // The login user is looked up only when the action asks for it for this method.
            // Otherwise ls stays null and the call runs as not logged in.
            if (bs.IsGetLoginUser(sql))
                ls = LoginAction.GetLogin();
            if (ls != null)
            {
                bs.User = ls;
                bs.IsLogin = true;
                //添加机构，用户ID
                if (!bs.Param.ContainsKey("OrgCode"))
                {
                    bs.Param["OrgCode"] = ls.OrgCode;
                }
                if (!bs.Param.ContainsKey("UserId"))
                {
                    bs.Param["UserId"] = ls.UserID;
                }
                if (!bs.Param.ContainsKey("DeptId"))
                {
                    bs.Param["DeptId"] = ls.DeptId;
                }
            }
            else
            {
                bs.User = null;
                bs.IsLogin = false;
            }
            //判断权限
            string RightName = "";
            // The right check short-circuits. Inner actions and methods the action marks as not
            // needing a right skip RightManager entirely, and in those cases RightName stays
            // empty.
            if (bs.IsInnerAction() || !bs.IsValidRight(sql) || RightManager.HaveRight(bs.User, ClassName + "." + sql, out RightName))
            {
                // init and end are optional hooks and run before and after the target method with
                // the same parameters. The event fires with the method's result before end runs.
                type = TypeFactory.GetType(ClassName);

                ExeMethod(this.type, this.obj, "init", param);
                object obj = ExeMethod(this.type, this.obj, sql, param);
                ActionEvent.Run(ClassName + "." + sql, obj);
                ExeMethod(this.type, this.obj, "end", param);
                // An "EPro_Is_Run_Test" of "1" throws after the method and end have run. In Exe
                // this lands in the catch block, so a Transaction-mode call is rolled back.
                if (param.ContainsKey("EPro_Is_Run_Test") && param["EPro_Is_Run_Test"].ToString().Equals("1"))
                {
                    throw new Exception("Run_Test_Sucess");
                }
                return obj;
            }
            else
            {
                // A denial is logged with the user and action name. The message names the missing
                // right when RightManager reported one.
                Log.write("NO", bs.User + ">>" + ClassName + "." + sql);
                if (String.IsNullOrEmpty(RightName)) throw new Exception("没有操作的权限！");
                throw new Exception("没有【" + RightName + "】权限！");
            }
        }
        /// <summary>
        /// 执行方法外调
        /// </summary>
        /// <param name="sql">方法名</param>
        /// <param name="param">参数</param>  
        public object ExeMethod(string sql, Dictionary<string, object> param)
        {
            // The right is always checked here, with the user, class, type and instance left by
            // the last run. A denied call returns null, the same as a method that returns null.
            string RightName = "";
            if (RightManager.HaveRight(bs.User, ClassName + "." + sql, out RightName))
            { 
                return ExeMethod(this.type, this.obj, sql, param);
            }
            return null;

        }
        /// <summary>
        /// 执行方法
        /// </summary>
        private static object ExeMethod(Type type, object obj, string sql, Dictionary<string, object> param)
        {
            // The method is found by name alone among the type's public methods. A missing init or
            // end is ignored, while any other missing name throws.
            MethodInfo method = type.GetMethod(sql);
            if (method == null)
            {
                if (sql.Equals("init") || sql.Equals("end"))
                {
                    return null;
                }
                throw new Exception(type.FullName + "找不到" + sql + "方法");
            }
            // Each parameter is filled by its name from the dictionary, so a method's parameter
            // names must match the keys the caller sends.
            ParameterInfo[] paramInfos = method.GetParameters();
            object[] ps = new object[paramInfos.Length];
            for (int i = 0; i < ps.Length; i++)
            {
                ps[i] = GetObject(param, paramInfos[i]);
            }
            try
            {
                // Reflection wraps an exception thrown by the invoked method in an outer
                // exception. The catch block logs the target, every argument and up to three
                // levels of inner exceptions, then rethrows the first inner exception so callers
                // see the method's own error.
                return method.Invoke(obj, ps);
            }
            catch (Exception excep)
            {
                Log.write("Run", obj.GetType().FullName + ">>" + method.Name);
                if (ps != null)
                {
                    for (int i = 0; i < ps.Length; i++)
                    {
                        Log.write("Run", "value" + i + ">>" + ps[i]);

                    }
                }
                Log.WriteLogs("RunMethodErr:" + sql + "=" + excep.Message + excep.StackTrace, "Exe", MsgLevel.Error);
                if (excep.InnerException != null)
                {
                    Log.WriteLogs("RunMethodErr:" + excep.InnerException.Message + excep.InnerException.StackTrace, "Exe", MsgLevel.Error);
                    if (excep.InnerException.InnerException != null)
                    {
                        Log.WriteLogs("RunMethodErr:" + excep.InnerException.InnerException.Message + excep.InnerException.InnerException.StackTrace, "Exe", MsgLevel.Error);
                        if (excep.InnerException.InnerException.InnerException != null)
                        {
                            Log.WriteLogs("RunMethodErr:" + excep.InnerException.InnerException.InnerException.Message + excep.InnerException.InnerException.InnerException.StackTrace, "Exe", MsgLevel.Error);
                        }
                    }
                }
                if (excep.InnerException != null)
                    throw excep.InnerException;
                else
                    throw excep;
            }
        }
        /// <summary>
        /// 获取默认参数
        /// </summary>
        private static object GetObject(Dictionary<string, object> param, ParameterInfo info)
        {
            return getObj(param, info.ParameterType, info.Name);
        }
        /// <summary>
        /// 获取参数对象
        /// </summary>
        private static object getObj(Dictionary<string, object> param, Type ParameterType, string Name)
        {
            //基础类型如Int，字符串，不需要分析
            if (BaseType.IsBaseType(ParameterType))
            {
                if (param.ContainsKey(Name))
                {
                    return BaseType.GetObject(ParameterType, param[Name]);
                }
                else
                    return null;
            }
            else
            {
                if (param.ContainsKey(Name))
                {
                    // A value whose runtime type has exactly the parameter's full name is passed
                    // through unchanged, and a null value gives null.
                    object objTem = param[Name];
                    if (objTem != null)
                    {
                        if (objTem.GetType().FullName.Equals(ParameterType.FullName))
                        {
                            return objTem;
                        }
                    }
                    else
                        return null;
                }
                // A present value of another type is turned into a string and parsed as JSON into
                // the parameter type. An absent key builds the object from the whole dictionary by
                // member mapping names. For example, a parameter "user" with no "user" key but
                // with "Name" and "Age" keys yields an object with those members set.
                if (param.ContainsKey(Name))
                    return JsonHelper.DeserializeJsonToObject(param[Name] + "", ParameterType);
                else
                {
                    return GetObject(ParameterType, param);
                }
            }
        }
        /// <summary>
        /// 根据主键值获取对象
        /// </summary>
        public static object GetObject(string classname, string[] keys)
        {
            // keys are positional: keys[i] is converted to the type of the i-th mapped key member.
            // A key that converts to null leaves that member at its default, and more keys than
            // key members fails on the index.
            YMemberMappingCollection ms = ObjectManager.GetMemberMappings(classname);
            object obj = ObjectManager.CreateObject(ms.BaseType);
            for (int i = 0; i < keys.Length; i++)
            {
                YMemberMapping m = ms[ms.Keys[i]];
                object value = BaseType.GetObject(m.ValueType, keys[i]);
                if (value != null)
                {
                    YReflectionUtils.SetMemberValue(m.Member, obj, value);
                }
            }
            return obj;
        }
        public static object GetObject(YMemberMappingCollection m, string[] keys)
        {
            // Same as the class-name overload, but it takes a mapping collection that is already
            // resolved.
            object obj = ObjectManager.CreateObject(m.BaseType);
            for (int i = 0; i < keys.Length; i++)
            {
                YMemberMapping mm = m[m.Keys[i]];
                object value = BaseType.GetObject(mm.ValueType, keys[i]);
                if (value != null)
                {
                    YReflectionUtils.SetMemberValue(mm.Member, obj, value);
                }
            }
            return obj;
        }
        /// <summary>
        /// 根据类型获取对象
        /// </summary>
        public static object GetObject(string ParameterType, Dictionary<string, object> param)
        {
            // Unlike the Type overload, this one throws when the type has no mappings and creates
            // the mapping's base type. Only members whose mapping name is present in the
            // dictionary are set.
            YMemberMappingCollection ms = ObjectManager.GetMemberMappings(ParameterType);
            if (ms != null)
            {
                object obj = ObjectManager.CreateObject(ms.BaseType);
                foreach (YMemberMapping m in ms)
                {
                    if (param.ContainsKey(m.MappingName))
                    {
                        if (BaseType.IsBaseType(m.ValueType))
                        {
                            object value = BaseType.GetObject(m.ValueType, param[m.MappingName]);
                            if (value != null)
                            {
                                YReflectionUtils.SetMemberValue(m.Member, obj, value);
                            }
                        }
                        else
                        {
                            // A nested object member is only reached when its own key is present,
                            // so getObj either passes it through or parses it as JSON rather than
                            // building it from flat fields.
                            object value = getObj(param, m.ValueType, m.MappingName);
                            if (value != null)
                            {
                                YReflectionUtils.SetMemberValue(m.Member, obj, value);
                            }
                        }
                    }
                }
                return obj;
            }
            else
            {
                throw new Exception("获取类型：" + ParameterType + "失败！");
            }
        }

        /// <summary>
        /// Returns null when the type has no mappings, and creates the requested type itself;
        /// otherwise it fills members as the string overload does.
        /// </summary>
        public static object GetObject(Type ParameterType, Dictionary<string, object> param)
        {
            YMemberMappingCollection ms = ObjectManager.GetMemberMappings(ParameterType);
            if (ms != null)
            {
                object obj = ObjectManager.CreateObject(ParameterType);
                foreach (YMemberMapping m in ms)
                {
                    if (param.ContainsKey(m.MappingName))
                    {
                        if (BaseType.IsBaseType(m.ValueType))
                        {
                            object value = BaseType.GetObject(m.ValueType, param[m.MappingName]);
                            if (value != null)
                            {
                                YReflectionUtils.SetMemberValue(m.Member, obj, value);
                            }
                        }
                        else
                        {
                            object value = getObj(param, m.ValueType, m.MappingName);
                            if (value != null)
                            {
                                YReflectionUtils.SetMemberValue(m.Member, obj, value);
                            }
                        }
                    }
                }
                return obj;
            }
            else
                return null;
        }
    }
}

/*
 * Generic mutable holders that carry two or three values of any types together. Each class keeps
 * its values in private fields exposed through matching read-write properties.
 */
namespace SelveZa.util
{

    /// <summary>
    /// 双参数类型
    /// </summary>
    /// <typeparam name="T1"></typeparam>
    /// <typeparam name="T2"></typeparam>
    public class Parameter<T1, T2>
    {
        /// <summary>
        /// Leaves both values at default(T1) and default(T2) until the setters are used.
        /// </summary>
        public Parameter()
        {
        }

        public Parameter(T1 t1, T2 t2)
        {
            arg1 = t1;
            arg2 = t2;
        }
        private T1 arg1;
        private T2 arg2;

        public T1 Arg1
        {
            get { return arg1; }
            set { arg1 = value; }
        }

        public T2 Arg2
        {
            get { return arg2; }
            set { arg2 = value; }
        }
    }


    /// <summary>
    /// 三个参数类型
    /// </summary>
    /// <typeparam name="T1"></typeparam>
    /// <typeparam name="T2"></typeparam>
    /// <typeparam name="T3"></typeparam>
    public class Parameter<T1, T2, T3>
    {
        /// <summary>
        /// Same as the two-value form, with Arg3 also left at its default.
        /// </summary>
        public Parameter()
        {
        }

        public Parameter(T1 t1, T2 t2, T3 t3)
        {
            arg1 = t1;
            arg2 = t2;
            arg3 = t3;
        }
        private T1 arg1;
        private T2 arg2;
        private T3 arg3;

        public T1 Arg1
        {
            get { return arg1; }
            set { arg1 = value; }
        }

        public T2 Arg2
        {
            get { return arg2; }
            set { arg2 = value; }
        }

        public T3 Arg3
        {
            get { return arg3; }
            set { arg3 = value; }
        }
    }
}

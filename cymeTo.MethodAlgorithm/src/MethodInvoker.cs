using System;
using System.Reflection;

using cymeTo.MethodAlgorithm.Method;
using System.Windows;

namespace cymeTo.MethodAlgorithm
{
    /// <summary>
    /// 方法调用器
    /// </summary>
    public class MethodInvoker
    {
        /// <summary>
        /// 单例
        /// </summary>
        private static MethodInvoker instance;
        public static MethodInvoker Instance {
            get {
                if (instance == null) {
                    instance = new MethodInvoker();
                }
                return instance;
            }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        private MethodInvoker() {
        }

        /// <summary>
        /// 从算法中找到方法名，并调用
        /// </summary>
        /// <param name="methodName"></param>
        /// <param name="methodType"></param>
        public void InvokeMethod(string methodName, int methodType) {
            // Type 0 looks up a public instance method on Measurement and calls it on the
            // Measurement singleton with no arguments. Type 1 does the same on Function, and any
            // other type throws. The lookup asks for the parameterless overload, the one that
            // Invoke can call, so a name that also has overloads with parameters still resolves.
            // An unknown name makes GetMethod return null, so Invoke then throws
            // NullReferenceException.
            if (methodType == 0) {
                MethodInfo m = typeof(Measurement).GetMethod(methodName, Type.EmptyTypes);
                m.Invoke(cymeTo.MethodAlgorithm.Method.Measurement.Instance, null);
            } else if (methodType == 1) {
                MethodInfo m = typeof(Function).GetMethod(methodName, Type.EmptyTypes);
                m.Invoke(cymeTo.MethodAlgorithm.Method.Function.Instance, null);
            } else {
                throw new ArgumentOutOfRangeException("Method type error");
            }
        }
        public void InvekeMethod(string methodName,Type methodType) {
            
            methodType.GetMethod(methodName);
        }

        
    }
}

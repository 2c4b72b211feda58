// Stand-in for UnityEngine's Java bridge (AndroidJavaObject/AndroidJavaClass): no Java runs here, so each call is logged and answers the type's default.
using System;
using System.Linq;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        protected readonly string className;

        public AndroidJavaObject(string className, params object[] args)
        {
            this.className = className;
            Log("new", args);
        }

        protected void Log(string member, object[] args)
        {
            Debug.Log("[java] " + className + "." + member + "(" + string.Join(", ", args.Select(a => a is AndroidJavaObject j ? j.className : Convert.ToString(a))) + ")");
        }

        /// <summary>
        /// Unity returns the real Java result; here object types get a new AndroidJavaObject named
        /// after the call, other types their default.
        /// </summary>
        static T Answer<T>(string name)
        {
            return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(name) : default(T);
        }

        public void Call(string methodName, params object[] args) { Log(methodName, args); }
        public T Call<T>(string methodName, params object[] args) { Log(methodName, args); return Answer<T>(className + "." + methodName); }
        public T CallStatic<T>(string methodName, params object[] args) { Log(methodName, args); return Answer<T>(className + "." + methodName); }
        public T GetStatic<T>(string fieldName) { Log(fieldName, new object[0]); return Answer<T>(className + "." + fieldName); }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}

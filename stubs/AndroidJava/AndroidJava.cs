// Stand-in for Unity's Android Java bridge (AndroidJavaObject, AndroidJavaClass): plain, doing nothing; reads and calls give the type's default, except that a Java object asked for is a blank AndroidJavaObject so chained calls also do nothing, and the device reports its Android API level (Build.VERSION.SDK_INT).
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args) { ClassName = className; }
        internal string ClassName { get; private set; }

        public void Call(string methodName, params object[] args) { }
        public T Call<T>(string methodName, params object[] args) { return Blank<T>(methodName); }
        public void CallStatic(string methodName, params object[] args) { }
        public T CallStatic<T>(string methodName, params object[] args) { return Blank<T>(methodName); }
        public T Get<T>(string fieldName) { return Blank<T>(fieldName); }
        public T GetStatic<T>(string fieldName)
        {
            if (ClassName == "android.os.Build$VERSION" && fieldName == "SDK_INT" && typeof(T) == typeof(int)) return (T)(object)SdkLevel;
            return Blank<T>(fieldName);
        }
        public const int SdkLevel = 21;
        public void Dispose() { }

        static T Blank<T>(string member)
        {
            if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject(member);
            if (typeof(T) == typeof(AndroidJavaClass)) return (T)(object)new AndroidJavaClass(member);
            return default(T);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}

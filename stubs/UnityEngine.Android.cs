// Stand-in for Unity's Android Java bridge (AndroidJavaObject, AndroidJavaClass, AndroidJNIHelper): the Java calls the
// game makes answer from the host settings in AndroidStandIn; any other class/member answers default(T).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class AndroidStandIn
    {
        public static int SdkLevel = 30;
        public static bool StorageReadable = true;
        public static bool PermissionGranted = true; // the user's answer when asked for a permission
        public static string Country = "US";
        public static bool Permitted;
    }

    public class AndroidJavaObject : IDisposable
    {
        const string Obb = "com.unity3d.plugin.obbExtensions.Extensions";
        static readonly Dictionary<IntPtr, object> handles = new Dictionary<IntPtr, object>();
        static long nextHandle;

        readonly string className;
        IntPtr handle;

        /// <summary>
        /// The constructor arguments are ignored and no Java object is made, so any class name
        /// succeeds; Unity's AndroidJavaObject and AndroidJavaClass construct or look up the Java
        /// class and throw an AndroidJavaException when it cannot be found.
        /// </summary>
        public AndroidJavaObject(string className, params object[] args)
        {
            this.className = className;
            handle = new IntPtr(++nextHandle);
        }

        AndroidJavaObject(object value, string className) : this(className)
        {
            handles[handle] = value;
        }

        internal static object FromHandle(IntPtr h) => handles.TryGetValue(h, out object v) ? v : null;

        static string ObbPath => Path.Combine(Application.persistentDataPath, "main.obb");

        object Answer(string member)
        {
            switch (className + "." + member)
            {
                case "android.os.Build$VERSION.SDK_INT": return AndroidStandIn.SdkLevel;
                case "com.unity3d.player.UnityPlayer.currentActivity": return new AndroidJavaObject("android.app.Activity");
                case "java.util.Locale.getDefault": return new AndroidJavaObject("java.util.Locale");
                case "java.util.Locale.getCountry": return AndroidStandIn.Country;
                case Obb + ".CanReadObb": return AndroidStandIn.StorageReadable;
                case Obb + ".GetPrimaryObbPath": return ObbPath;
                case Obb + ".GetAllObbPaths": return new AndroidJavaObject(new[] { ObbPath }, "java.lang.String[]");
                // Unity throws an AndroidJavaException for a Java method or field that doesn't
                // exist; here such a call quietly gives null.
                default: return null;
            }
        }

        static T As<T>(object o) => o is T t ? t : default;

        public T Call<T>(string methodName, params object[] args) => As<T>(Answer(methodName));
        public void Call(string methodName, params object[] args) => Answer(methodName);
        public T CallStatic<T>(string methodName, params object[] args) => As<T>(Answer(methodName));
        public T GetStatic<T>(string fieldName) => As<T>(Answer(fieldName));
        public IntPtr GetRawObject() => handle;

        public void Dispose()
        {
            handles.Remove(handle);
            handle = IntPtr.Zero;
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }

    public static class AndroidJNIHelper
    {
        public static ArrayType ConvertFromJNIArray<ArrayType>(IntPtr array) =>
            AndroidJavaObject.FromHandle(array) is ArrayType a ? a : default;
    }
}

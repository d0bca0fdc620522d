// Stand-in for the engine's Android Java bridge (AndroidJavaClass, AndroidJavaObject): this is not Android, so making one throws.
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        protected AndroidJavaObject() => throw new AndroidJavaException("the Java bridge exists only on Android");
        public T Call<T>(string methodName, params object[] args) => throw new AndroidJavaException("the Java bridge exists only on Android");
        public T Get<T>(string fieldName) => throw new AndroidJavaException("the Java bridge exists only on Android");
        public T GetStatic<T>(string fieldName) => throw new AndroidJavaException("the Java bridge exists only on Android");
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        /// <summary>
        /// The base constructor throws first, so this always fails; on Android, Unity loads the
        /// named Java class.
        /// </summary>
        public AndroidJavaClass(string className) { }
    }

    public sealed class AndroidJavaException : Exception
    {
        public AndroidJavaException(string message) : base(message) { }
    }
}

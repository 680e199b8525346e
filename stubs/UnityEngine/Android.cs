// Unity engine stand-in: the Android Java bridge, answering the calls the game makes:
// UnityPlayer.currentActivity, and ConnectionCheckClass.isConnectedToNetwork (Host.IsConnectedToNetwork).
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        private readonly string _className;

        public AndroidJavaObject(string className, params object[] args)
        {
            this._className = className;
        }

        /// <summary>
        /// Answers only UnityPlayer.currentActivity here, and CallStatic only isConnectedToNetwork;
        /// Unity reaches any Java member through JNI.
        /// </summary>
        public T GetStatic<T>(string fieldName)
        {
            if (this._className == "com.unity3d.player.UnityPlayer" && fieldName == "currentActivity" && typeof(T) == typeof(AndroidJavaObject))
            {
                return (T)(object)new AndroidJavaObject("android.app.Activity");
            }
            throw new Exception("java.lang.NoSuchFieldError: " + this._className + "." + fieldName);
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            if (this._className == "com.connectioncheck.ConnectionCheckClass" && methodName == "isConnectedToNetwork" && typeof(T) == typeof(bool))
            {
                return (T)(object)Host.IsConnectedToNetwork;
            }
            throw new Exception("java.lang.NoSuchMethodError: " + this._className + "." + methodName);
        }

        public void Dispose()
        {
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }
}

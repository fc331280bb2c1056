// Stand-in for UnityEngine.AndroidJavaClass: there is no Java runtime here; calls are logged and answer nothing.
namespace UnityEngine
{
    public class AndroidJavaClass
    {
        readonly string m_ClassName;

        public AndroidJavaClass(string className) { m_ClassName = className; }

        public void CallStatic(string methodName, params object[] args)
        {
            Debug.Log("AndroidJavaClass " + m_ClassName + "." + methodName + ": no Java runtime");
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            CallStatic(methodName, args);
            return default(T);
        }
    }
}

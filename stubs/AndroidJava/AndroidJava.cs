// Stand-in for Unity's bridge to Java on Android (UnityEngine.AndroidJavaObject, AndroidJavaClass): there
// is no Java here, so each call is written to the log and returns nothing (a static field of an object type
// is a handle named after the field, so later calls can name it). Not Unity's code.
using System.Linq;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        internal readonly string className;

        public AndroidJavaObject(string className, params object[] args)
        {
            this.className = className;
            EngineHost.log("AndroidJava: new " + className + "(" + format(args) + ")");
        }

        internal AndroidJavaObject(string className, bool quiet) { this.className = className; }

        public void Call(string methodName, params object[] args)
        {
            EngineHost.log("AndroidJava: " + className + "." + methodName + "(" + format(args) + ")");
        }

        internal static string format(object[] args)
        {
            if (args == null) return "";
            return string.Join(", ", args.Select(a => a is AndroidJavaObject o ? o.className : a is string s ? "\"" + s + "\"" : a?.ToString() ?? "null"));
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className, true)
        {
            EngineHost.log("AndroidJava: class " + className);
        }

        public void CallStatic(string methodName, params object[] args)
        {
            EngineHost.log("AndroidJava: " + className + "." + methodName + "(" + format(args) + ")");
        }

        public FieldType GetStatic<FieldType>(string fieldName)
        {
            EngineHost.log("AndroidJava: " + className + "." + fieldName);
            if (typeof(FieldType) == typeof(AndroidJavaObject)) return (FieldType)(object)new AndroidJavaObject(className + "." + fieldName, true);
            return default(FieldType);
        }
    }
}

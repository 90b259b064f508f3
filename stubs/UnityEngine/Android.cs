// Stand-in for the engine's Android bridge (AndroidJavaObject, AndroidJavaClass, AndroidJNI,
// AndroidJNIHelper). There is no Java VM: a Java class name finds the C# stand-in of the same full
// name (stubs/android), and calls reach it by reflection.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class AndroidJavaException : Exception
    {
        public AndroidJavaException(string message) : base(message) { }
    }

    public struct jvalue
    {
        public bool z;
        public int i;
        public long j;
        public float f;
        public double d;
        public IntPtr l;
    }

    public class AndroidJavaObject : IDisposable
    {
        internal readonly Type _class;
        internal readonly object _object;

        public AndroidJavaObject(string className, params object[] args)
        {
            _class = FindClass(className);
            object[] values = Unwrap(args);
            ConstructorInfo ctor = _class.GetConstructors().FirstOrDefault(c => Fits(c.GetParameters(), values))
                ?? throw new AndroidJavaException("no constructor of " + className + " takes these arguments");
            _object = ctor.Invoke(values);
        }

        protected AndroidJavaObject(Type type) { _class = type; }
        internal AndroidJavaObject(object instance) { _object = instance; _class = instance.GetType(); }

        internal static Type FindClass(string className) =>
            AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(className.Replace('/', '.'))).FirstOrDefault(t => t != null)
            ?? throw new AndroidJavaException("java.lang.ClassNotFoundException: " + className);

        internal static object[] Unwrap(object[] args) =>
            (args ?? new object[0]).Select(a => a is AndroidJavaObject o ? o._object : a).ToArray();

        static bool Fits(ParameterInfo[] ps, object[] values) =>
            ps.Length == values.Length && ps.Select((p, i) => values[i] == null ? !p.ParameterType.IsValueType : p.ParameterType.IsInstanceOfType(values[i])).All(b => b);

        object Invoke(string methodName, bool isStatic, object[] args)
        {
            object[] values = Unwrap(args);
            BindingFlags flags = BindingFlags.Public | (isStatic ? BindingFlags.Static : BindingFlags.Instance);
            MethodInfo m = _class.GetMethods(flags).FirstOrDefault(mi => mi.Name == methodName && Fits(mi.GetParameters(), values))
                ?? throw new AndroidJavaException("java.lang.NoSuchMethodError: " + _class.FullName + "." + methodName + "(" + string.Join(", ", values.Select(v => v?.GetType().Name)) + ")");
            try
            {
                return m.Invoke(isStatic ? null : _object, values);
            }
            catch (TargetInvocationException e)
            {
                throw new AndroidJavaException(e.InnerException.ToString());
            }
        }

        internal static T Wrap<T>(object value)
        {
            if (typeof(T) == typeof(AndroidJavaObject)) return value == null ? default : (T)(object)new AndroidJavaObject(value);
            return value == null ? default : (T)value;
        }

        public void Call(string methodName, params object[] args) => Invoke(methodName, false, args);
        public T Call<T>(string methodName, params object[] args) => Wrap<T>(Invoke(methodName, false, args));
        public void CallStatic(string methodName, params object[] args) => Invoke(methodName, true, args);
        public T CallStatic<T>(string methodName, params object[] args) => Wrap<T>(Invoke(methodName, true, args));

        public T GetStatic<T>(string fieldName)
        {
            MemberInfo member = _class.GetMember(fieldName, BindingFlags.Public | BindingFlags.Static).FirstOrDefault()
                ?? throw new AndroidJavaException("java.lang.NoSuchFieldError: " + fieldName);
            return Wrap<T>(member is FieldInfo f ? f.GetValue(null) : ((PropertyInfo)member).GetValue(null));
        }

        public IntPtr GetRawObject() => AndroidJNI.Handle(_object);
        public IntPtr GetRawClass() => AndroidJNI.Handle(_class);

        /// <summary>
        /// This releases nothing here; in Unity, Dispose frees the Java reference the object holds.
        /// </summary>
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(FindClass(className)) { }
    }

    public static class AndroidJNI
    {
        static readonly List<object> _handles = new List<object> { null };

        // A raw reference is an index into a table of objects (0 is null).
        internal static IntPtr Handle(object o)
        {
            if (o == null) return IntPtr.Zero;
            // Every call adds a new entry, so the same object gets a new number each time, whereas
            // Unity's GetRawObject returns the object's one reference.
            _handles.Add(o);
            return new IntPtr(_handles.Count - 1);
        }

        internal static object Target(IntPtr handle) => _handles[(int)handle];

        public static IntPtr CallObjectMethod(IntPtr obj, IntPtr methodID, jvalue[] args)
        {
            MethodInfo m = (MethodInfo)Target(methodID);
            object[] values = args.Select(a => Target(a.l)).ToArray();
            return Handle(m.Invoke(Target(obj), values));
        }
    }

    public static class AndroidJNIHelper
    {
        public static IntPtr GetMethodID(IntPtr javaClass, string methodName, string signature)
        {
            Type type = (Type)AndroidJNI.Target(javaClass);
            // Only ';'-ended object types inside the parentheses are counted and matched against
            // the method's parameter count; Unity resolves the exact signature, primitive types
            // included.
            int count = signature.Substring(1, signature.IndexOf(')') - 1).Split(';').Length - 1;
            return AndroidJNI.Handle(type.GetMethods().First(m => m.Name == methodName && m.GetParameters().Length == count));
        }

        public static jvalue[] CreateJNIArgArray(object[] args) =>
            AndroidJavaObject.Unwrap(args).Select(a => new jvalue { l = AndroidJNI.Handle(a) }).ToArray();
    }
}

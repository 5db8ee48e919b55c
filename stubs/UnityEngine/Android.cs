// Stand-in for the Unity engine: the Java bridge (AndroidJavaClass, AndroidJavaObject). There is no Java VM:
// a Java object is a plain .NET object the host registered, and Call/Get reach its public members by name.
// AndroidHost is this stand-in's own host API (not Unity's): AndroidHost.Activity is the object that
// new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity") returns,
// and RegisterClass gives other Java class names a stand-in (a Type for static members, or an object).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>The stand-in's own host API: the Android side the app's Java calls reach.</summary>
    public static class AndroidHost
    {
        public const string UnityPlayerClass = "com.unity3d.player.UnityPlayer";
        static readonly Dictionary<string, object> s_Classes = new Dictionary<string, object>();

        /// <summary>The host's activity (UnityPlayer.currentActivity); its public methods answer Call/Call&lt;T&gt; by name. Null: no activity.</summary>
        public static object Activity { get; set; }

        internal static bool TryGetClass(string className, out object target) { lock (s_Classes) return s_Classes.TryGetValue(className, out target); }

        /// <summary>Forgets the activity and the registered classes.</summary>
        public static void Reset() { Activity = null; lock (s_Classes) s_Classes.Clear(); }
    }

    public class AndroidJavaException : Exception
    {
        public AndroidJavaException(string message) : base(message) { }
    }

    /// <summary>A Java object: here a .NET object whose public members are found by name.</summary>
    public class AndroidJavaObject : IDisposable
    {
        internal object m_Target;      // the object whose instance members answer (null for a class)
        internal Type m_StaticType;    // the type whose static members answer (a class)
        internal string m_ClassName;

        internal AndroidJavaObject() { }
        internal AndroidJavaObject(object target) { m_Target = target; m_ClassName = target.GetType().FullName; }

        /// <summary>Constructs the registered class (a Type) with these arguments, or wraps the registered object.</summary>
        public AndroidJavaObject(string className, params object[] args)
        {
            m_ClassName = className;
            object reg;
            if (!AndroidHost.TryGetClass(className, out reg))
                throw new AndroidJavaException("java.lang.ClassNotFoundException: " + className);
            // A registered object, not a Type, is wrapped as it is and the args are ignored, so
            // every construction of that class shares one instance; Unity instead creates a new
            // Java object each time.
            if (reg is Type t)
            {
                object[] a = Unwrap(args);
                ConstructorInfo best = null;
                object[] conv = null;
                foreach (ConstructorInfo c in t.GetConstructors())
                    if (TryConvertArgs(c.GetParameters(), a, out conv)) { best = c; break; }
                if (best == null) throw new AndroidJavaException("java.lang.NoSuchMethodError: no constructor of " + className + " for " + a.Length + " arguments");
                m_Target = best.Invoke(conv);
            }
            else m_Target = reg;
        }

        /// <summary>
        /// Empty here; Unity's Dispose releases the reference to the Java object.
        /// </summary>
        public void Dispose() { }

        public void Call(string methodName, params object[] args) { Invoke(false, methodName, args); }
        public T Call<T>(string methodName, params object[] args) { return ConvertResult<T>(Invoke(false, methodName, args)); }
        public virtual T GetStatic<T>(string fieldName) { return ConvertResult<T>(GetMember(true, fieldName)); }

        // ---- reflection ----
        void Where(bool isStatic, out object instance, out Type type)
        {
            if (m_StaticType != null && (isStatic || m_Target == null)) { instance = null; type = m_StaticType; return; }
            instance = m_Target;
            type = m_Target != null ? m_Target.GetType() : null;
        }

        object Invoke(bool isStatic, string methodName, object[] args)
        {
            object instance; Type type;
            Where(isStatic, out instance, out type);
            if (type == null) throw new AndroidJavaException("java.lang.NullPointerException: " + m_ClassName + "." + methodName);
            object[] a = Unwrap(args);
            BindingFlags flags = BindingFlags.Public | (instance == null ? BindingFlags.Static : BindingFlags.Instance | BindingFlags.Static);
            foreach (MethodInfo m in type.GetMethods(flags))
            {
                if (m.Name != methodName || m.IsGenericMethodDefinition) continue;
                object[] conv;
                if (!TryConvertArgs(m.GetParameters(), a, out conv)) continue;
                try { return m.Invoke(m.IsStatic ? null : instance, conv); }
                catch (TargetInvocationException ex) { throw new AndroidJavaException(ex.InnerException.GetType().FullName + ": " + ex.InnerException.Message); }
            }
            throw new AndroidJavaException("java.lang.NoSuchMethodError: no method with name='" + methodName + "' and " + a.Length + " arguments in " + m_ClassName);
        }

        object GetMember(bool isStatic, string name)
        {
            object instance; Type type;
            Where(isStatic, out instance, out type);
            if (type == null) throw new AndroidJavaException("java.lang.NullPointerException: " + m_ClassName + "." + name);
            BindingFlags flags = BindingFlags.Public | (instance == null ? BindingFlags.Static : BindingFlags.Instance | BindingFlags.Static);
            FieldInfo f = type.GetField(name, flags);
            if (f != null) return f.GetValue(f.IsStatic ? null : instance);
            PropertyInfo p = type.GetProperty(name, flags);
            if (p != null && p.CanRead) return p.GetValue(p.GetGetMethod().IsStatic ? null : instance);
            throw new AndroidJavaException("java.lang.NoSuchFieldError: no field with name='" + name + "' in " + m_ClassName);
        }

        static object[] Unwrap(object[] args)
        {
            if (args == null) return new object[0];
            object[] a = new object[args.Length];
            for (int i = 0; i < args.Length; i++) a[i] = args[i] is AndroidJavaObject j ? j.m_Target : args[i];
            return a;
        }

        static bool TryConvertArgs(ParameterInfo[] ps, object[] a, out object[] conv)
        {
            conv = null;
            if (ps.Length != a.Length) return false;
            object[] c = new object[a.Length];
            for (int i = 0; i < a.Length; i++)
            {
                Type pt = ps[i].ParameterType;
                if (a[i] == null) { if (pt.IsValueType) return false; c[i] = null; continue; }
                if (pt.IsInstanceOfType(a[i])) { c[i] = a[i]; continue; }
                // Unity picks the Java overload from a signature built from the arguments' own
                // types. Here the first public method with that name and count whose parameters
                // accept the values wins, and IConvertible values are converted, so an int can
                // fill a long or string parameter.
                if (!(a[i] is IConvertible) || !(pt.IsPrimitive || pt == typeof(string) || pt == typeof(decimal))) return false;
                try { c[i] = Convert.ChangeType(a[i], pt, CultureInfo.InvariantCulture); }
                catch (Exception) { return false; }
            }
            conv = c;
            return true;
        }

        static T ConvertResult<T>(object r)
        {
            if (typeof(T) == typeof(AndroidJavaObject))
                return r == null ? default(T) : (T)(object)(r as AndroidJavaObject ?? new AndroidJavaObject(r));
            if (r == null) return default(T);
            if (r is T t) return t;
            if (typeof(T) == typeof(string)) return (T)(object)r.ToString();
            return (T)Convert.ChangeType(r, typeof(T), CultureInfo.InvariantCulture);
        }
    }

    /// <summary>A Java class. "com.unity3d.player.UnityPlayer" answers GetStatic("currentActivity") with AndroidHost.Activity.</summary>
    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className)
        {
            m_ClassName = className;
            object reg;
            if (AndroidHost.TryGetClass(className, out reg))
            {
                if (reg is Type t) m_StaticType = t;
                else m_Target = reg;
            }
            else if (className != AndroidHost.UnityPlayerClass)
                throw new AndroidJavaException("java.lang.ClassNotFoundException: " + className);
        }

        public override T GetStatic<T>(string fieldName)
        {
            if (m_ClassName == AndroidHost.UnityPlayerClass && fieldName == "currentActivity" && m_StaticType == null && m_Target == null)
            {
                object a = AndroidHost.Activity;
                if (a == null) return default(T);
                if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject(a);
                return (T)a;
            }
            return base.GetStatic<T>(fieldName);
        }
    }
}

// Stands in for UnityEngine's JNI bridge (AndroidJavaObject, AndroidJavaClass): calls go to plain C# stand-ins of the Java classes, registered by class name.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        /// <summary>
        /// Java plug-in stand-ins by Java class name (e.g. "com.unity3d.player.UnityPlayer"). The C#
        /// type's public static methods, fields and properties answer CallStatic/GetStatic/SetStatic;
        /// its instances (made by new AndroidJavaObject(className, args) or returned from a call)
        /// answer Call/Get/Set. Arguments and results that are AndroidJavaObjects are passed as their
        /// stand-in objects, and a stand-in object returned as AndroidJavaObject is wrapped. A call
        /// with no stand-in logs and returns default.
        /// </summary>
        public static readonly Dictionary<string, Type> Plugins = new Dictionary<string, Type>();

        private readonly string className;
        private readonly object instance;   // the stand-in object; null for a class

        public AndroidJavaObject(string className, params object[] args)
        {
            this.className = className;
            Type type = PluginType();
            if (type == null)
            {
                Debug.Log("AndroidJavaObject: no stand-in for class " + className);
                return;
            }
            try
            {
                instance = Activator.CreateInstance(type, Unwrap(args));
            }
            catch (Exception e)
            {
                Debug.Log("AndroidJavaObject: cannot make " + className + ": " + (e.InnerException ?? e).Message);
            }
        }

        /// <summary>For AndroidJavaClass: the class itself, no instance.</summary>
        internal AndroidJavaObject(string className, bool isClass)
        {
            this.className = className;
            if (PluginType() == null) Debug.Log("AndroidJavaClass: no stand-in for class " + className);
        }

        private AndroidJavaObject(object instance, string className)
        {
            this.instance = instance;
            this.className = className;
        }

        /// <summary>The stand-in object behind this Java object (null for a class).</summary>
        public object StandIn => instance;

        private Type PluginType()
        {
            Type type;
            return className != null && Plugins.TryGetValue(className, out type) ? type : null;
        }

        public void Call(string methodName, params object[] args) { Invoke<object>(false, methodName, args); }

        public ReturnType Call<ReturnType>(string methodName, params object[] args) => Invoke<ReturnType>(false, methodName, args);

        public void CallStatic(string methodName, params object[] args) { Invoke<object>(true, methodName, args); }

        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args) => Invoke<ReturnType>(true, methodName, args);

        public FieldType Get<FieldType>(string fieldName) => GetMember<FieldType>(false, fieldName);

        public FieldType GetStatic<FieldType>(string fieldName) => GetMember<FieldType>(true, fieldName);

        public void Set<FieldType>(string fieldName, FieldType val) { SetMember(false, fieldName, val); }

        public void SetStatic<FieldType>(string fieldName, FieldType val) { SetMember(true, fieldName, val); }

        /// <summary>
        /// Does nothing here, whereas Unity's Dispose releases the Java reference.
        /// </summary>
        public void Dispose() { }

        private Type TargetType(bool isStatic) => isStatic ? PluginType() : instance?.GetType();

        private T Invoke<T>(bool isStatic, string name, object[] args)
        {
            Type type = TargetType(isStatic);
            object[] plain = Unwrap(args);
            MethodInfo found = null;
            if (type != null)
            {
                BindingFlags flags = BindingFlags.Public | (isStatic ? BindingFlags.Static : BindingFlags.Instance);
                foreach (MethodInfo m in type.GetMethods(flags))
                    if (m.Name == name && Fits(m.GetParameters(), plain)) { found = m; break; }
            }
            // Where Unity throws an AndroidJavaException for a method Java lacks, this stub only
            // logs and returns the default.
            if (found == null)
            {
                Debug.Log("AndroidJavaObject: no stand-in for " + className + "." + name + "(" + plain.Length + " args)");
                return default(T);
            }
            try
            {
                return Convert<T>(found.Invoke(isStatic ? null : instance, plain));
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        private T GetMember<T>(bool isStatic, string name)
        {
            Type type = TargetType(isStatic);
            BindingFlags flags = BindingFlags.Public | (isStatic ? BindingFlags.Static : BindingFlags.Instance);
            object target = isStatic ? null : instance;
            FieldInfo f = type?.GetField(name, flags);
            if (f != null) return Convert<T>(f.GetValue(target));
            PropertyInfo p = type?.GetProperty(name, flags);
            if (p != null) return Convert<T>(p.GetValue(target));
            Debug.Log("AndroidJavaObject: no stand-in for field " + className + "." + name);
            return default(T);
        }

        private void SetMember(bool isStatic, string name, object value)
        {
            Type type = TargetType(isStatic);
            BindingFlags flags = BindingFlags.Public | (isStatic ? BindingFlags.Static : BindingFlags.Instance);
            object target = isStatic ? null : instance;
            value = value is AndroidJavaObject j ? j.instance : value;
            FieldInfo f = type?.GetField(name, flags);
            PropertyInfo p = f == null ? type?.GetProperty(name, flags) : null;
            if (f != null) f.SetValue(target, value);
            else if (p != null) p.SetValue(target, value);
            else Debug.Log("AndroidJavaObject: no stand-in for field " + className + "." + name);
        }

        private static bool Fits(ParameterInfo[] ps, object[] args)
        {
            if (ps.Length != args.Length) return false;
            for (int i = 0; i < ps.Length; i++)
            {
                Type t = ps[i].ParameterType;
                // A null argument fits only a reference-type parameter. The first public method,
                // in reflection order, whose name and parameter count match wins, with no JNI
                // signature check.
                if (args[i] == null ? t.IsValueType : !t.IsInstanceOfType(args[i])) return false;
            }
            return true;
        }

        private static object[] Unwrap(object[] args)
        {
            if (args == null) return new object[] { null };
            object[] plain = new object[args.Length];
            for (int i = 0; i < args.Length; i++) plain[i] = args[i] is AndroidJavaObject j ? j.instance : args[i];
            return plain;
        }

        private static T Convert<T>(object value)
        {
            if (value == null) return default(T);
            if (value is T t) return t;
            if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject(value, ClassNameOf(value.GetType()));
            return (T)System.Convert.ChangeType(value, typeof(T));
        }

        private static string ClassNameOf(Type type)
        {
            foreach (KeyValuePair<string, Type> p in Plugins)
                if (p.Value == type) return p.Key;
            return type.FullName;
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className, true) { }
    }
}

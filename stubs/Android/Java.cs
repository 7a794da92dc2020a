// Stands in for the Java bindings the Android head calls: Java.Lang (Object, String, Boolean,
// Class, reflection's Method, ICharSequence, Character), Java.IO.IOException and Java.Util.Locale.
using System;
using System.Linq;
using BindingFlags = System.Reflection.BindingFlags;

namespace Java.Lang
{
    public class Object : IDisposable
    {
        public Class Class => new Class(GetType());
        public void Dispose() { Dispose(true); }
        protected virtual void Dispose(bool disposing) { }
        public static implicit operator Object(string value) => new String(value);
        public static explicit operator bool(Object value) => ((Boolean)value).Value;
    }

    public interface ICharSequence { char CharAt(int index); int Length(); }

    public class String : Object, ICharSequence
    {
        readonly string value;
        public String() : this("") { }
        public String(string value) { this.value = value ?? ""; }
        public char CharAt(int index) => value[index];
        public int Length() => value.Length;
        public override string ToString() => value;
    }

    public class Boolean : Object
    {
        public Boolean(bool value) { Value = value; }
        internal bool Value { get; }
    }

    public static class Character
    {
        public static bool IsDigit(char c) => char.IsDigit(c);
    }

    public class NoSuchMethodException : Exception { public NoSuchMethodException(string name) : base(name) { } }

    /// <summary>A class seen through Java reflection; declared methods are the .NET type's methods,
    /// hidden ones included, looked up by name.</summary>
    public class Class : Object
    {
        internal readonly Type Type;
        internal Class(Type type) { Type = type; }
        public Reflect.Method GetDeclaredMethod(string name, params Class[] parameterTypes)
        {
            // Matches the name ignoring case and only by parameter count, ignores the parameter
            // types, and also finds inherited methods; Java's getDeclaredMethod matches the exact
            // name and parameter types among the class's own declared methods.
            var m = Type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .FirstOrDefault(x => string.Equals(x.Name, name, StringComparison.OrdinalIgnoreCase) && x.GetParameters().Length == parameterTypes.Length);
            if (m == null) throw new NoSuchMethodException(name);
            return new Reflect.Method(m);
        }
    }
}

namespace Java.Lang.Reflect
{
    public class Method : Object
    {
        readonly System.Reflection.MethodInfo method;
        internal Method(System.Reflection.MethodInfo method) { this.method = method; }
        public bool Accessible { get; set; }
        public Object Invoke(Object receiver, params Object[] args)
        {
            // This stub throws InvalidOperationException here, where Java throws
            // IllegalAccessException.
            if (!Accessible && !method.IsPublic) throw new InvalidOperationException("IllegalAccessException: " + method.Name);
            var result = method.Invoke(receiver, args.Select(a => a is String s ? (object)s.ToString() : a).ToArray());
            return result is bool b ? new Boolean(b) : result is string str ? new String(str) : result as Object;
        }
    }
}

namespace Java.IO
{
    public class IOException : Exception { }
}

namespace Java.Util
{
    public class Locale : Java.Lang.Object
    {
        readonly string name;
        Locale(string name) { this.name = name; }
        /// <summary>The phone's language: the process culture, as "ll_CC".</summary>
        public static Locale Default
        {
            get
            {
                var c = System.Globalization.CultureInfo.CurrentUICulture.Name;
                return new Locale(string.IsNullOrEmpty(c) ? "en_US" : c.Replace('-', '_'));
            }
        }
        public override string ToString() => name;
    }
}

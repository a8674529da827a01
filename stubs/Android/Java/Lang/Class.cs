// Stands in for java.lang.Class: a type's name, its superclass and its declared fields, over the
// .NET type behind it.
using System;
using System.Reflection;
using Java.Lang.Reflect;

namespace Java.Lang
{
    public sealed class Class : Object
    {
        internal Type Type { get; }

        private Class(Type type)
        {
            Type = type;
        }

        public static Class FromType(Type type) => new Class(type);

        public string Name => Type.FullName;

        public Class Superclass => Type.BaseType == null ? null : new Class(Type.BaseType);

        public Field GetDeclaredField(string name)
        {
            var field = Type.GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
            return field == null ? throw new NoSuchFieldException(name) : new Field(field);
        }
    }
}

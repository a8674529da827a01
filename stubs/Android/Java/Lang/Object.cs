// Stands in for java.lang.Object as Xamarin binds it: the base of every Java-side object, with
// the implicit conversions that box a value or an array into one.
using System;
using Android.Runtime;

namespace Java.Lang
{
    public class Object : IDisposable
    {
        private Object[] _array;

        public Object()
        {
        }

        public Object(IntPtr handle, JniHandleOwnership transfer)
        {
        }

        public Class Class => Class.FromType(GetType());

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        public static implicit operator Object(int value) => new Integer(value);

        public static implicit operator Object(Object[] value) => value == null ? null : new Object { _array = value };

        public static explicit operator Object[](Object value) => value?._array;
    }

    public class Integer : Object
    {
        private readonly int _value;

        public Integer(int value)
        {
            _value = value;
        }

        public int IntValue() => _value;
    }
}

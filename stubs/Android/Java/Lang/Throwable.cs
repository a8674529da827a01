// Stands in for java.lang.Throwable and the Java exceptions the stand-in throws, which Xamarin
// surfaces as .NET exceptions.
using System;

namespace Java.Lang
{
    public class Throwable : System.Exception
    {
        public Throwable(string message, System.Exception cause = null) : base(message, cause)
        {
        }

        public static Throwable FromException(System.Exception e) => e as Throwable ?? new Throwable(e.Message, e);
    }

    public class IllegalArgumentException : Throwable
    {
        public IllegalArgumentException(string message) : base(message)
        {
        }
    }

    public class NoSuchFieldException : Throwable
    {
        public NoSuchFieldException(string message) : base(message)
        {
        }
    }

    public class IllegalAccessException : Throwable
    {
        public IllegalAccessException(string message) : base(message)
        {
        }
    }
}

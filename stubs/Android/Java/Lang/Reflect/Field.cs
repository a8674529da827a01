// Stands in for java.lang.reflect.Field: setting a field of an object, private
// ones only once made accessible.
using System.Reflection;

namespace Java.Lang.Reflect
{
    public sealed class Field : Object
    {
        private readonly FieldInfo _field;

        internal Field(FieldInfo field)
        {
            _field = field;
        }

        public bool Accessible { get; set; }

        public void Set(Object obj, Object value)
        {
            if (!_field.IsPublic && !Accessible)
            {
                throw new IllegalAccessException($"{_field.DeclaringType.FullName}.{_field.Name} is not accessible");
            }
            _field.SetValue(obj, value is Integer integer ? integer.IntValue() : (object)value);
        }
    }
}

// Stand-in for the Java class java.lang.String: a text, equal to another with the same text as in Java.
namespace java.lang
{
    public class String
    {
        readonly string _value;

        public String(string value) { _value = value; }

        public override string ToString() => _value;
        public override bool Equals(object o) => o is String s && s._value == _value;
        public override int GetHashCode() => _value == null ? 0 : _value.GetHashCode();
    }
}

// Stand-in for the Leanplum SDK's Var and Var<T> (LeanplumSDK): a variable defined with a local default.
// The stand-in server never sends a value, so Value is always the default.
using System.Collections.Generic;

namespace LeanplumSDK
{
    public abstract class Var
    {
        private static readonly Dictionary<string, Var> s_defined = new Dictionary<string, Var>();

        public string Name { get; private set; }

        protected Var(string name)
        {
            Name = name;
        }

        internal static int DefinedCount
        {
            get { return s_defined.Count; }
        }

        // Defines a variable; defining a name again hands back the variable defined first.
        public static Var<T> Define<T>(string name, T default_value)
        {
            Var existing;
            if (s_defined.TryGetValue(name, out existing)) {
                Var<T> typed = existing as Var<T>;
                if (typed != null) {
                    return typed;
                }
            }
            Var<T> variable = new Var<T>(name, default_value);
            s_defined[name] = variable;
            return variable;
        }
    }

    public class Var<T> : Var
    {
        private readonly T m_default_value;

        internal Var(string name, T default_value) : base(name)
        {
            m_default_value = default_value;
        }

        public T Value
        {
            get { return m_default_value; }
        }
    }
}

using System;
using System.Collections.Generic;
using LeanplumSDK;
using UnityEngine;


// One A/B variable: a name on the A/B service (Leanplum) and a local default.
// Its value is, in this order: a local override (debug file overrides), the value downloaded
// from the A/B service, the local default.
public abstract class ABVariableBase
{
    private static readonly Dictionary<string, ABVariableBase> s_variables = new Dictionary<string, ABVariableBase>();
    private static readonly List<ABVariableBase> s_variable_list = new List<ABVariableBase>();

    private readonly string m_name;

    protected ABVariableBase(string name)
    {
        m_name = name;

        if (s_variables.ContainsKey(name)) {
            Debug.LogWarning("ABVariableBase: the variable name '" + name + "' is declared twice; the first one is kept.");
            return;
        }
        s_variables.Add(name, this);
        s_variable_list.Add(this);
    }

    // The variable's name on the A/B service.
    public string Name
    {
        get { return m_name; }
    }

    public abstract Type ValueType { get; }

    public abstract object DefaultObject { get; }

    // The downloaded value, or the default while none was downloaded.
    public abstract object DashboardObject { get; }

    public abstract void set_override(object value);

    // Binding to the A/B service: define the variable there, and take the value it holds.
    internal abstract void define_remote_variable();

    internal abstract void apply_remote_value();

    // All declared variables, in declaration order.
    public static List<ABVariableBase> AllVariables
    {
        get
        {
            ABVariables.initialize();
            return new List<ABVariableBase>(s_variable_list);
        }
    }

    // Returns the variable of that A/B service name, or null.
    public static ABVariableBase find(string name)
    {
        if (string.IsNullOrEmpty(name)) {
            return null;
        }
        // Make sure the declarations of ABVariables have run.
        ABVariables.initialize();

        ABVariableBase variable = null;
        s_variables.TryGetValue(name, out variable);
        return variable;
    }
}


// The value logic shared by every kind of A/B variable.
public abstract class ABVariable<T> : ABVariableBase
{
    private readonly T m_default_value;

    private T m_dashboard_value;
    private bool m_has_dashboard_value = false;

    private T m_override_value;
    private bool m_override_enabled = false;

    private Var<T> m_remote_variable = null;

    protected ABVariable(string name, T default_value) : base(name)
    {
        m_default_value = default_value;
    }

    public T Value
    {
        get
        {
            if (m_override_enabled) {
                return validate(m_override_value);
            }
            if (m_has_dashboard_value) {
                return validate(m_dashboard_value);
            }
            return validate(m_default_value);
        }
    }

    // True while a local override sets the value.
    public bool OverrideEnabled
    {
        get { return m_override_enabled; }
    }

    public override Type ValueType
    {
        get { return typeof(T); }
    }

    public override object DefaultObject
    {
        get { return m_default_value; }
    }

    public override object DashboardObject
    {
        get { return m_has_dashboard_value ? m_dashboard_value : m_default_value; }
    }

    public void set_override_value(T value)
    {
        m_override_value = value;
        m_override_enabled = true;
    }

    public override void set_override(object value)
    {
        set_override_value((T)value);
    }

    public void set_dashboard_value(T value)
    {
        m_dashboard_value = value;
        m_has_dashboard_value = true;
    }

    internal override void define_remote_variable()
    {
        if (m_remote_variable == null) {
            m_remote_variable = Var.Define<T>(Name, m_default_value);
        }
    }

    internal override void apply_remote_value()
    {
        if (m_remote_variable != null) {
            set_dashboard_value(m_remote_variable.Value);
        }
    }

    // Brings a value into the allowed range of the variable.
    protected virtual T validate(T value)
    {
        return value;
    }
}

using UnityEngine;					// For MonoBehaviour.
using System.Collections.Generic;	// For IEnumerable<>.

/// <summary>
/// Value binding base.
/// </summary>
public abstract class ValueBindingBase : MonoBehaviour
{
    /// <summary>
    /// m_named_value
    /// </summary>
    [SerializeField]
    protected string m_named_value;
    /// <summary>
    /// get the named value associated with this tag 
    /// </summary>
    /// <value>
    /// The m_named_value
    /// </value>
    public string NamedValue
    {
        get
        {
            return m_named_value;
        }
    }
    /// <summary>
    /// get the named values associated with this binding 
    /// </summary>
    /// <value>
    /// The <see cref="IEnumerable{string}"/>.
    /// </value>
    public virtual IEnumerable<string> NamedValues
    {
        // The default yields only m_named_value; bindings that use several names can override
        // this.
        get
        {
            yield return m_named_value;
        }
    }

    /// <summary>
    /// m_value_registry
    /// </summary>
    protected NamedValueRegistry m_value_registry;

    /// <summary>
    /// cache_value_registry
    /// </summary>
    protected bool cache_value_registry()
    {
        // Falls back to NamedValueRegistry.Root only when no registry is cached or overridden.
        // Returns false while Root is still null, so callers retry later.
        if (m_value_registry == null)
        {
            m_value_registry = NamedValueRegistry.Root;
            if (m_value_registry == null)
            {
                return false;
            }
        }
        return true;
    }
    /// <summary>
    /// override the registry used to the one the user specifies. is usefull in working on specific subsets fo values like on a per-character basis 
    /// </summary>
    /// <param name="use_this_registry">
    /// The you can skip this checking for the root since you have to have one somewhere otherwise half the game won't work <see cref="NamedValueRegistry"/>.
    /// </param>
    public void override_value_registry(NamedValueRegistry use_this_registry)
    {
        // A null argument is ignored and the current registry stays in place.
        if (use_this_registry == null)
        {
            return;
        }
        m_value_registry = use_this_registry;
    }
}

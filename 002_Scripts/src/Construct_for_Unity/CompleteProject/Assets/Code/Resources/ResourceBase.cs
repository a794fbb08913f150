/*
 * Pooled component base: return_to_pool hides the object and then hands it back to
 * ResourceManager; editor_validate calls compile away outside the editor.
 */
using System.Diagnostics;
using UnityEngine;

public class ResourceBase : MonoBehaviour, IPoolResource {

	protected ResourceID m_resource_id;

	public ResourceID ResourceID {
		get { return m_resource_id; }
		set { m_resource_id = value; }
	}

	public virtual void localize_strings()
	{

	}

	public virtual void return_to_pool()
	{
		gameObject.SetActive(false);
		ResourceManager.return_to_pool(this);
	}

	[Conditional("UNITY_EDITOR")]
	public virtual void editor_validate()
	{

	}

}

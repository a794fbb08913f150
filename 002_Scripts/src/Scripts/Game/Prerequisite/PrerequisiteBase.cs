/*
 * Base component for unlock conditions; each concrete subclass answers meets_requirement with its
 * own rule.
 */
using UnityEngine;

public abstract class PrerequisiteBase : MonoBehaviour
{
	public abstract bool meets_requirement ();
}

/*
 * Moves one Transform to the position of the first entry whose Index passes a comparison against
 * the incoming float. Awake sorts the entries so that the scan in trigger_binding finds the
 * passing Index closest to the value. Entries are sorted ascending for the equal and greater-than
 * checks, and descending for the less-than checks. The chosen position is written as local or
 * world according to the entry.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Diagnostics;

public class ValueMultiPositionBinding : ValueFloatBinding
{
	[Serializable]
	private class PositionChangeData
	{
		public float Index;
		public PositionType PositionType;
		public Vector3 Position = MathHelper.VECTOR3_ZERO;
	}

	private enum PositionType
	{
		Local,
		Global,
	}

	private enum ReferenceCheckType
	{
		EqualToReference, 
		LessThanReference, 
		LessThanEqualReference, 
		GreaterThanReference, 
		GreaterThanEqualReference, 
	}

	[SerializeField]
	private ReferenceCheckType m_reference_check_type;

	[SerializeField]
	private List<PositionChangeData> m_position_changes = new List<PositionChangeData>();

	[SerializeField]
	private Transform m_transform;

	[Conditional("DEBUG"), Conditional("UNITY_EDITOR")]
	private void validity_checks()
	{
	}

	public override void Awake()
	{
		if (m_reference_check_type == ReferenceCheckType.EqualToReference || m_reference_check_type == ReferenceCheckType.GreaterThanReference || m_reference_check_type == ReferenceCheckType.GreaterThanEqualReference)
		{
			m_position_changes.Sort((PositionChangeData x, PositionChangeData y) =>
			{
				return x.Index.CompareTo(y.Index);
			});
		}
		else
		{
			// The lambda's parameters are named in reverse, so the comparison runs second against
			// first and the list sorts by descending Index; for example, 1,5,3 becomes 5,3,1.
			m_position_changes.Sort((PositionChangeData y, PositionChangeData x) =>
			{
				return x.Index.CompareTo(y.Index);
			});
		}

		base.Awake();
	}

	protected override void trigger_binding(GameObject game_object, float new_value)
	{
		bool found = false;

		// Trace with LessThanReference, indices 5,3,1 and value 4: 5<4 fails, 3<4 passes, so entry
		// 3 is applied and the loop breaks.
		for (int i = 0; i < m_position_changes.Count; ++i)
		{
			PositionChangeData data = m_position_changes[i];

			if (m_reference_check_type == ReferenceCheckType.EqualToReference)
			{
				// Mathf.Approximately lets a float index match within Unity's small tolerance
				// instead of requiring exact equality.
				found = Mathf.Approximately(new_value, data.Index);
			}
			else if (m_reference_check_type == ReferenceCheckType.LessThanReference)
			{
				found = data.Index < new_value;
			}
			else if (m_reference_check_type == ReferenceCheckType.LessThanEqualReference)
			{
				found = data.Index <= new_value;
			}
			else if (m_reference_check_type == ReferenceCheckType.GreaterThanReference)
			{
				found = data.Index > new_value;
			}
			else if (m_reference_check_type == ReferenceCheckType.GreaterThanEqualReference)
			{
				found = data.Index >= new_value;
			}

			// When no entry passes, the loop ends without touching the transform, so it keeps its
			// last position.
			if (!found)
			{
				continue;
			}

			Vector3 position = data.Position;

			// stop at the first match
			if (data.PositionType == PositionType.Local)
			{
				m_transform.localPosition = position;
			}
			else
			{
				m_transform.position = position;
			}

			break;
		}
	}
}

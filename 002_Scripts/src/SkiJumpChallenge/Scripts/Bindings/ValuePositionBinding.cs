/*
 * For every listed entry, sets its Transform to NewPosition when the bound boolean is true and to
 * OldPosition when it is false. Each entry uses its own local or world space, and all entries are
 * rewritten on each trigger.
 */
using UnityEngine;
using System;
using System.Diagnostics;

public class ValuePositionBinding : ValueBoolBinding
{
	[Serializable]
	private class PositionChangeData
	{
		public Transform Transform;
		public PositionType PositionType;
		public Vector3 OldPosition = MathHelper.VECTOR3_ZERO;
		public Vector3 NewPosition = MathHelper.VECTOR3_ZERO;
	}

	private enum PositionType
	{
		Local,
		Global,
	}

	[SerializeField]
	private PositionChangeData[] m_position_changes;

	[Conditional("DEBUG"), Conditional("UNITY_EDITOR")]
	private void validity_checks()
	{
	}

	public override void Awake()
	{
		base.Awake();
	}

	protected override void trigger_binding(GameObject game_object, bool enabled_status)
	{
		for (int i = 0; i < m_position_changes.Length; ++i)
		{
			PositionChangeData data = m_position_changes[i];

			// For example, with OldPosition (0,0,0) and NewPosition (0,2,0), true lifts the
			// transform by two units and false puts it back.
			Vector3 position = enabled_status ? data.NewPosition : data.OldPosition;

			if (data.PositionType == PositionType.Local)
			{
				data.Transform.localPosition = position;
			}
			else
			{
				data.Transform.position = position;
			}
		}
	}
}

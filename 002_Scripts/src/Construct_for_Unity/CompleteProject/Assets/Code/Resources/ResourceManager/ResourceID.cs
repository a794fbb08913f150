using System.Diagnostics;
using System.Reflection;
using UnityEngine;

[System.Serializable]
public class ResourceID {
	
	[SerializeField] private string m_guid;

	[SerializeField] private int m_id = 0;

	[SerializeField] private int m_preload_count = 0;

	/// <summary>
	/// An empty or null guid leaves m_guid null, which makes IsValid false.
	/// </summary>
	public ResourceID(string guid)
	{
		if (string.IsNullOrEmpty(guid))
		{
			return;
		}

		m_guid = guid;
	}

	public string GUID { get { return m_guid; } }
	public int LegacyID { get { return m_id; } }
	public int PreloadCount { get { return m_preload_count; } }

	public bool IsValid { get { return !string.IsNullOrEmpty(m_guid); } }
	public bool IsLegacyIDValid { get { return m_id > 0; } }

	/// <summary>
	/// Equality compares only GUIDs; legacy id and preload count are ignored. Two non-null ids with
	/// no guid compare equal.
	/// </summary>
	public static bool operator==(ResourceID left_side, ResourceID right_side)
	{
		if (ReferenceEquals(left_side, null)) {
			return ReferenceEquals(right_side, null);
		}

		if (ReferenceEquals(right_side, null)) {
			return ReferenceEquals(left_side, null);
		}
		
		return left_side.GUID == right_side.GUID;
	}

	public static bool operator!=(ResourceID left_side, ResourceID right_side)
	{
		return !(left_side == right_side);
	}

	[Conditional("UNITY_EDITOR")]
	public void editor_validate(string path, Object context_object = null)
	{
		if (string.IsNullOrEmpty(path))
		{
			return;
		}

		// Paths are compared with spaces removed and case ignored, so "UI/My Screen" matches
		// "ui/myscreen".
		path = path.Trim().Replace(" ", string.Empty);

		//See if we can fill in an absent guid by looking up the path to find the guid
		if (!IsValid)
		{
			ResourceID new_resource_id = ResourceRecords.Instance.get_resource_id(path);
			if (new_resource_id != null && new_resource_id.IsValid)
			{
				m_guid = new_resource_id.GUID;
				m_id = 0; //Don't need legacy id if we can use the guid
			}
		}

		//We still don't have a guid, so we weren't able to fill it in
		if (!IsValid)
		{
			return;
		}

		//See if the id's path doesn't match the path provided. 
		//Because the path may have changed since the record was made, and the path is just a human-readable reference anyway, we'll re-check the path to the rest of the records and try to parse a new guid with what we have.
		string new_path = ResourceRecords.Instance.get_path(m_guid, 0);
		// A guid with no recorded path can no longer be resolved, so it is cleared.
		if (string.IsNullOrEmpty(new_path))
		{
			m_guid = null;
			return;
		}
		
		// The record's path differs from the given one, so the guid is looked up again from the
		// given path.
		if (new_path.ToLower() != path.ToLower())
		{
			ResourceID new_resource_id = ResourceRecords.Instance.get_resource_id(path);
			if (new_resource_id != null && new_resource_id.IsValid) 
			{
				m_guid = new_resource_id.GUID;
				m_id = 0; //Don't need legacy id if we can use the guid
				new_path = ResourceRecords.Instance.get_path(m_guid, 0);
			}
		}
		
		if (new_path.ToLower() != path.ToLower())
		{
			return;
		}
	}

	[Conditional("UNITY_EDITOR")]
	public void editor_validate_directory(string path, Object context_object = null)
	{
		if (string.IsNullOrEmpty(path))
		{
			return;
		}

		path = path.Trim().Replace(" ", string.Empty);

		// Only validate once a guid is filled in.
		if (!IsValid) {
			return;
		}

		//See if the id's path doesn't lie within the directory provided. 
		string new_path = ResourceRecords.Instance.get_path(m_guid, 0);
		if (string.IsNullOrEmpty(new_path))
		{
			m_guid = null;
			m_id = 0;
			return;
		}

		// A guid outside the expected directory is cleared along with the legacy id.
		if (!new_path.ToLower().StartsWith(path.ToLower()))
		{
			m_guid = string.Empty;
			m_id = 0;
			return;
		}
	}

	[Conditional("UNITY_EDITOR")]
	public void editor_validate_component<T>(Object context_object = null) where T : Component
	{
		// Only runs in edit mode; prefabs are loaded through Resources.Load just for this check.
		if (Application.isPlaying)
		{
			return;
		}
		
		if (!IsValid)
		{
			return;
		}
		
		string current_path = ResourceRecords.Instance.get_path(m_guid, 0);
		if (string.IsNullOrEmpty(current_path)) {
			return;
		}
		
		//Verify that our id record provides a guid that can actually load a prefab holding the expected component
		GameObject prefab_object = Resources.Load(current_path) as GameObject;
		if (prefab_object == null) {
			return;
		}
		
		T resource_base = prefab_object.GetComponent<T>();
		if (resource_base == null) {
			return;
		}

		//If the resource type has further validation that needs to be done, resolve it after we're sure the above exists
		MethodInfo editor_validate = resource_base.GetType().GetMethod("editor_validate", System.Type.EmptyTypes);
		if (editor_validate != null) {
			editor_validate.Invoke(resource_base, null);
		}
	}

	[Conditional("UNITY_EDITOR")]
	public void patch(string guid, int id)
	{
		m_guid = guid;
		m_id = id;
	}
}

/*
 * Maps resource GUIDs and legacy numeric IDs to Resources paths and back, using a list stored in a
 * ScriptableObject asset that is loaded from Resources the first time Instance is read. While the
 * application is playing, Instance builds two dictionaries from the list once, so lookups by GUID
 * or by path are hashed and only the legacy-ID fallback scans the list. Outside play mode the
 * dictionaries stay empty and every lookup scans the list directly.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;

/// <summary>
/// read guid from meta data in editor.
/// with pre-defines built id, the build guid file is to overwrite/replace the no-guid formats
/// </summary>
public class ResourceRecords : ScriptableObject
{
	/// <summary>
	/// The constructor leaves LegacyID at its default of zero and patch also zeroes it, so in this
	/// code only deserialized rows carry a nonzero legacy ID.
	/// </summary>
	[Serializable]
	private class ResourceMetaData
	{
		[SerializeField]
		private string	m_path;
		[SerializeField]
		private string	m_guid;
		[SerializeField]
		private int		m_id;
		[SerializeField]
		private string	m_file_extension;
		
		public ResourceMetaData(string guid, string path, string file_extension)
		{
			GUID = guid;
			Path = path;
			FileExtension = file_extension;
		}
		
		public string Path
		{
			get { return m_path; }
			set { m_path = value; }
		}
		public string FileExtension
		{
			get { return m_file_extension; }
			set { m_file_extension = value; }
		}
		public string GUID
		{
			get { return m_guid; }
			private set { m_guid = value; }
		}
		public int LegacyID
		{
			get { return m_id; }
			private set { m_id = value; }
		}
		
		/// <summary>
		/// Calls to this method are removed unless UNITY_EDITOR is defined, so rows can only be
		/// rewritten in the editor; clearing the legacy ID stops legacy lookups from matching this
		/// row.
		/// </summary>
		[Conditional("UNITY_EDITOR")]
		public void patch(string guid, string path, string file_extension)
		{
			GUID = guid;
			LegacyID = 0;
			Path = path;
			FileExtension = file_extension;
		}
	}

	private const string ASSET_FILE_NAME = "ResourceRecords";

	[SerializeField]
	private List<ResourceMetaData>	m_resources;
	private Dictionary<string, string>	m_guid_dictionary = new Dictionary<string, string>();
	private Dictionary<string, string> m_path_dictionary = new Dictionary<string, string>();

	private static ResourceRecords s_instance = null;
	public static ResourceRecords Instance
	{
		get
		{
			if (s_instance == null)
			{
				// The asset must be in a Resources folder under this name; if loading fails, null
				// is returned and the load is tried again on the next access.
				s_instance = Resources.Load(ASSET_FILE_NAME) as ResourceRecords;
				if (s_instance != null)
				{
					if (Application.isPlaying)
					{
						s_instance.init();
					}
				}
			}
			return s_instance;
		}
	}
	
	/// <summary>
	/// return the resource file path corresponding to this instance id
	/// </summary>
	public string get_path(ResourceID resource_id)
	{
		if (resource_id == null || !resource_id.IsValid)
		{
			return null;
		}
		return get_path(resource_id.GUID, resource_id.LegacyID);
	}

	/// <summary>
	/// In play mode the GUID dictionary is tried first and the legacy ID only on a miss; in the
	/// editor a non-empty GUID is matched alone and the legacy ID is used only when the GUID is
	/// empty, and in both modes a legacy ID of zero or less never matches.
	/// </summary>
	public string get_path(string guid, int legacy_id = 0)
	{
		if (Application.isPlaying)
		{
			string path = null;
			if (m_guid_dictionary.TryGetValue(guid, out path))
			{
				return path;
			}
			
			#region Fallback for prefabs using legacy ID, obsolete and expect to be removed in the future.
			
			if (legacy_id > 0)
			{
    			// try to look for legacy id.
    			ResourceMetaData resource = m_resources.FirstOrDefault(x => x.LegacyID == legacy_id);
    			if (resource != null)
    			{
    				return resource.Path;
    			}
			}
			
			#endregion
		}
		else
		{
			ResourceMetaData resource = null;
			if (string.IsNullOrEmpty(guid))
			{
				// GUID does not exist.
				if (legacy_id > 0)
				{
					resource = m_resources.FirstOrDefault(x => x.LegacyID == legacy_id);
				}
			}
			else
			{
				// Use GUID from meta data instead.
				resource = m_resources.FirstOrDefault(x => x.GUID == guid);
			}
			
			if (resource != null)
			{
				return resource.Path;
			}
		}
		return null;
	}
	
	public ResourceID get_resource_id(string path)
	{
		if (Application.isPlaying)
		{
			string guid = null;
			if (m_path_dictionary.TryGetValue(path, out guid))
			{
				return new ResourceID(guid);
			}
		}
		else
		{
			ResourceMetaData resource = m_resources.FirstOrDefault(x => x.Path == path);
			if (resource != null)
			{
				return new ResourceID(resource.GUID);
			}
		}
		return null;
	}
	
	private void init()
	{
		int count = m_resources.Count;
		for (int index = 0; index < count; index++)
		{
			ResourceMetaData resource = m_resources[index];
			// Rows without a GUID are left out of both dictionaries, so at play time only the
			// legacy-ID scan can reach them.
			if (string.IsNullOrEmpty(resource.GUID))
			{
    			continue; 
			}
			// Later rows with the same GUID or path overwrite earlier ones, so the last duplicate
			// wins.
			m_guid_dictionary[resource.GUID] = resource.Path;
			m_path_dictionary[resource.Path] = resource.GUID;
		}
	}
}

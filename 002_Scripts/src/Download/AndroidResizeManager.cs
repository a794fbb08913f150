/*
 * Classifies the screen's width-to-height ratio once in Awake. It then walks a list of
 * AndroidResize groups and, for each group tagged with that ratio, starts one coroutine per Change
 * to set a local position or scale on the item's target object. remove_ads later applies a second
 * group list using the same stored ratio, so it depends on Awake having run first. Any null group,
 * item, list or target is skipped with a warning that carries its hierarchy path.
 */
using System;
using System.Collections;
using UnityEngine;
using Object = UnityEngine.Object;

public class AndroidResizeManager : MonoBehaviour
{
	[SerializeField] private AndroidResize[] m_resize_list;
	[SerializeField] private AndroidResize[] m_resize_list_remove_ads;
	private AndroidResize.AspectRatio m_ratio;
	
	private void Awake()
	{
		float width = Screen.width;
		float height = Screen.height;
		// Width over height, so portrait screens give values below 1; a 320x480 screen gives 0.667
		// and matches the 2/3 branch. Branches are tested in order and the first match wins.
		float screen_aspect_ratio = width / height;
		if (Mathf.Approximately(screen_aspect_ratio, 2f / 3))
		{
			m_ratio = AndroidResize.AspectRatio.HTCLegend_320x480;
		}
		else if (Mathf.Approximately(screen_aspect_ratio, 3 / 5f))
		{
			m_ratio = AndroidResize.AspectRatio.NexusOne_480x800;
		}
		else if (Mathf.Approximately(screen_aspect_ratio, 9 / 16f) ||
		         Mathf.Approximately(screen_aspect_ratio, 0.56206089401245117f)
		         || (Mathf.Approximately(screen_aspect_ratio, 0.56222546100616455f)))
		{
			m_ratio = AndroidResize.AspectRatio.Droid_480x854;   
		}
		else if (Mathf.Approximately(screen_aspect_ratio, 0.6f) ||
		         Mathf.Approximately(screen_aspect_ratio, 0.5859375f))
		{
			m_ratio = AndroidResize.AspectRatio.TegraTablet_600x1024;	
		}
		else if (Mathf.Approximately(screen_aspect_ratio, 5f/8f))
		{
			m_ratio = AndroidResize.AspectRatio.Xoom_800x1280;	
		}
		else
		{
			// m_ratio keeps its field default here, which is the first enum member
			// NexusOne_480x800, so groups for that ratio are applied.
			Debug.Log("No matching aspect ratio found, Resolution: " + width + "x" + height + ", Aspect Ratio: " + screen_aspect_ratio + ", Defaulting to 400x800");
		}

		execute_resize(m_resize_list);
	}

	public void remove_ads()
	{
		execute_resize(m_resize_list_remove_ads);
	}

	private void execute_resize(AndroidResize[] a_resize)
	{
		if (a_resize != null)
		{
			foreach (AndroidResize resize in a_resize)
			{
				if (resize != null)
				{
					// Groups for other ratios are skipped silently, without a warning.
					if (m_ratio == resize.get_aspect_ratio())
					{
						if (resize.get_resize_item_list() != null)
						{
							foreach (AndroidResizeItem item in resize.get_resize_item_list())
							{
								if (item != null)
								{
									if (item.get_change_list() != null)
									{
										if (item.get_game_object() != null)
										{
											foreach (Change change in item.get_change_list())
											{
												if (change != null)
												{
													// The coroutines run on this manager, so disabling
													// or destroying it stops any change still waiting on
													// its delay.
													StartCoroutine(change_coroutine(item.get_game_object().transform, 
														change.get_change_type(),
														change.get_change_values(),
														change.get_start_later()));
												}
												else
												{
													Debug.LogWarning(GetGameObjectPath(item.gameObject) + " >>> change is null");
												}
											}
										}
										else
										{
											Debug.LogWarning(GetGameObjectPath(item.gameObject) + " >>> m_game_object is null");
										}
									}
									else
									{
										Debug.LogWarning(GetGameObjectPath(item.gameObject) + " >>> m_change_list is null");
									}
								}
								else
								{
									Debug.LogWarning(GetGameObjectPath(resize.gameObject) + " >>> item is null");
								}
							}
						}
						else
						{
							Debug.LogWarning(GetGameObjectPath(resize.gameObject) + " >>> m_resize_item_list is null");
						}
					}	
				}
				else
				{
					Debug.LogWarning(GetGameObjectPath(gameObject) + " >>> resize is null");
				}
			}

		}
		else
		{
			Debug.LogWarning(GetGameObjectPath(gameObject) + " >>> m_resize_list is null");
		}
	}

	private IEnumerator change_coroutine(Transform target_transform, Change.ChangeType type, Vector3 new_value, float delay)
	{
		// With no delay, the change is applied inside StartCoroutine itself, before execute_resize
		// moves on.
		if (delay > 0)
		{
			yield return new WaitForSeconds(delay);
		}
		
		switch (type)
		{
			case Change.ChangeType.LocalPosition:
				target_transform.localPosition = new_value;
				yield break;
			case Change.ChangeType.LocalScale:
				target_transform.localScale = new_value;
				yield break;
		}
	}

	public static string GetGameObjectPath(GameObject obj)
	{
		// Builds the path by prepending each parent's name: an object B under root A yields /A/B.
		string path = "/" + obj.name;
		while (obj.transform.parent != null)
		{
			obj = obj.transform.parent.gameObject;
			path = "/" + obj.name + path;
		}

		return path;
	}
}

/*
 * Helpers for finding components in transform hierarchies, loading prefabs from Resources, and
 * turning asset paths into Resources.Load paths. Both list-based searches go through the
 * single-transform search, which visits children depth-first and takes at most one T per object.
 * Only GetAllComponentsInChildrenOfObjects also checks the given roots themselves.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;

public static class GameObjectTools
{
	/// <summary>
	/// GetResourcesPath uses this marker to find where the Resources-relative path begins. The
	/// trailing slash keeps the folder separator out of the result.
	/// </summary>
	public const string kResourcesFolder = "Resources/";

	// SCENE ROOT GAME OBJECT MGT
	// Recursively find all components of parentTransform children and of all their children
	public static List<T> GetAllComponentsInChildren<T>(Transform parentTransform, bool isReccursive = true, bool skipDisableIfInstantiated = false) 
		where T : Component
	{
		List<T> all_T = new List<T>();
		// Only children, and with isReccursive deeper descendants, are searched; parentTransform
		// itself is never checked. Only the first T on each object is taken.
		foreach (Transform t in parentTransform)
		{
			T t_T = t.GetComponent<T>(); 
			// add to the all item list
			if (t_T != null)
			{
				// When skipDisableIfInstantiated is set, continue also skips the recursion below.
				// An inactive child with a T therefore hides its whole subtree.
				if(skipDisableIfInstantiated && t_T.gameObject && !t_T.gameObject.activeSelf )
				{
					continue;
				}

				all_T.Add(t_T);
			}
			
			// Each child's component is added before its descendants' components, which gives
			// depth-first pre-order.
			if (isReccursive)
				all_T.AddRange(GetAllComponentsInChildren<T>(t, isReccursive, skipDisableIfInstantiated));
		}

		return all_T;
	}	
	
	// SCENE ROOT GAME OBJECT MGT
	// Recursively find all components of the children of each parent transform
	public static List<T> GetAllComponentsInChildren<T>(ICollection<Transform> parentTransforms, bool isReccursive = true, bool skipDisableIfInstantiated = false) 
		where T : Component
	{
		List<T> all_T = new List<T>();
		
		foreach (Transform parentTransform in parentTransforms)
		{
			all_T.AddRange(GetAllComponentsInChildren<T>(parentTransform, isReccursive, skipDisableIfInstantiated));
		}
		
		return all_T;
	}	

	public static List<T> GetAllComponentsInChildrenOfObjects<T>(ICollection<UnityEngine.Object> parentObjects, bool isReccursive = true, bool skipDisableIfInstantiated = false) 
		where T : Component
	{
		List<T> all_T = new List<T>();
		
		foreach (Object parentObject in parentObjects)
		{
			GameObject parentAsGameObject = parentObject as GameObject; 
			// Entries that are not GameObjects are skipped. A root's own T is added without the
			// inactive check.
			if(parentAsGameObject)
			{
				T t_T = parentAsGameObject.transform.GetComponent<T>(); 
				// add to the all item list
				if (t_T != null)
				{
					all_T.Add(t_T);
				}
				
				all_T.AddRange(GetAllComponentsInChildren<T>(parentAsGameObject.transform, isReccursive, skipDisableIfInstantiated));
			}
		}
		
		return all_T;
	}	

	public static void ChangeTransformToIndentity(Transform transf)
	{
		// Resets the transform relative to its parent, not in world space.
		transf.localPosition = Vector3.zero;
		transf.localRotation = Quaternion.identity;
		transf.localScale = Vector3.one;
	}

	public static void AddComponentOnAllChilds<T>(Transform parentTransform) where T : Component
	{
		foreach(Transform child in parentTransform)
		{
			// The component is added to each child before recursing into it. parentTransform
			// itself never receives one.
			child.gameObject.AddComponent<T>();
			AddComponentOnAllChilds<T>(child);
		}
	}

	public static T InstanciateFromRessource<T>(string ressourceName) where T : Component
	{
		UnityEngine.Object ressource = Resources.Load(ressourceName);
		T retValue = null;
		if(ressource != null)
		{
			GameObject ressourceAsGameObject = ressource as GameObject;
			if( ressourceAsGameObject != null)
			{
				// Only the clone's root is searched for T. If the root has none, the clone stays
				// in the scene and null is returned.
				retValue = ((GameObject) GameObject.Instantiate(ressourceAsGameObject)).GetComponent<T>();
			}
			else
			{
				Debug.LogError(">>>>>>>>> InstanciateFromRessource [ " +ressourceName+"] -- couldn't cast to Game Object !!!");
			}
		}
		else
		{
			Debug.LogError(">>>>>>>>> InstanciateFromRessource [ " +ressourceName+"] -- ressources not found !!!");
		}


		return retValue;
	}

	public static T GetComponentFromRessource<T>(string ressourceName) where T : Component
	{
		UnityEngine.Object ressource = Resources.Load(ressourceName);
		T retValue = null;
		if(ressource != null)
		{
			GameObject ressourceAsGameObject = ressource as GameObject;
			if( ressourceAsGameObject != null)
			{
				// The component is read from the loaded prefab asset itself, and nothing is
				// instantiated.
				retValue = ressourceAsGameObject.GetComponent<T>();
			}
			else
			{
				Debug.LogError(">>>>>>>>> GetComponentFromRessource [ " +ressourceName+"] -- couldn't cast to Game Object !!!");
			}
		}
		else
		{
			Debug.LogError(">>>>>>>>> GetComponentFromRessource [ " +ressourceName+"] -- ressources not found !!!");
		}

		return retValue;
	}

	public static string GetResourcesPath(string path)
	{
		// For "Assets/Game/Resources/UI/Popup.prefab", startIDX is 12+10=22, giving
		// "UI/Popup.prefab"; removing ".prefab" leaves "UI/Popup".
		int startIDX = path.IndexOf(kResourcesFolder) + kResourcesFolder.Length;
		string ext = System.IO.Path.GetExtension(path);
		if (string.IsNullOrEmpty(ext))
		{
			return path.Substring(startIDX);
		}
		return path.Substring(startIDX).Replace(ext,string.Empty);
	}

	public static string GetBundleNameFromPath(string path)
	{
		// Drops both the folder and the extension, so "bundles/ui.unity3d" gives "ui".
		return System.IO.Path.GetFileNameWithoutExtension(path);
	}
}

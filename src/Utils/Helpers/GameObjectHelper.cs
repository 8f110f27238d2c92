/*
 * Static helpers that find components across loaded scenes and instantiate prefabs. The
 * instantiate helpers can choose one prefab at random from an array or list and place it at a
 * position, a rotation or under a parent. The collection overloads pick an index and delegate to
 * the single-object overloads, which call GameObject.Instantiate and then set the transform.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

namespace Utils.Helpers
{
	abstract public class GameObjectHelper
	{
		/// <summary>
		/// Walks each loaded scene's root objects and collects every T on them or their children,
		/// inactive ones included because of the true argument; scenes that are not loaded are
		/// skipped, and finding nothing gives an empty list rather than null.
		/// </summary>
		public static List<T> FindObjectsOfTypeAll<T>()
		{
			List<T> results = new List<T>();
			for(int s = 0; s < SceneManager.sceneCount; s++) {
				Scene scene = SceneManager.GetSceneAt(s);
				if (scene.isLoaded) {
					var allGameObjects = scene.GetRootGameObjects();
					for(int i = 0; i < allGameObjects.Length; i++) {
						results.AddRange(allGameObjects[i].GetComponentsInChildren<T>(true));
					}
				}
			}
			return results;
		}
		
		
		// Utils static methods for instantiating from a prefab. This is better because it will instantiate it in the current scene, not in the DontDestroyObject scene
		
		public static GameObject Instantiate (GameObject original)
		{
			return GameObject.Instantiate(original);
		}
		
		public static GameObject Instantiate(GameObject original, Vector3 position)
		{
			// The copy keeps the prefab's own transform values until it is moved here.
			GameObject go = GameObject.Instantiate(original); 
			go.transform.position = position;
			return go;
		}

		public static GameObject Instantiate(GameObject original, Quaternion rotation)
		{
			GameObject go = GameObject.Instantiate(original); 
			go.transform.rotation = rotation;
			return go;
		}

		public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
		{
			GameObject go = GameObject.Instantiate(original); 
			go.transform.position = position;
			go.transform.rotation = rotation;
			return go;
		}

		public static GameObject Instantiate(GameObject original, Transform parent)
		{
			return Instantiate (original, parent, Vector3.zero);
		}

		public static GameObject Instantiate(GameObject original, Transform parent, Vector3 offset)
		{
			GameObject go = GameObject.Instantiate(original);
			// The parent is set before the world position, so offset is a world-space shift from
			// the parent's position, not a local one: a parent at (0,5,0) plus offset (1,0,0)
			// places the copy at (1,5,0).
			go.transform.parent = parent;
			go.transform.position = parent.position + offset;
			return go;
		}


		public static GameObject Instantiate (GameObject[] originals)
		{
			// Random.Range(0, Length) excludes the upper bound, so each prefab is equally likely;
			// an empty array returns null.
			if(originals.Length > 0)
				return GameObjectHelper.Instantiate(originals[Random.Range(0, originals.Length)]);
			return null;
		}
		
		public static GameObject Instantiate (GameObject[] originals, Vector3 position)
		{
			if(originals.Length > 0)
				return GameObjectHelper.Instantiate(originals[Random.Range(0, originals.Length)], position);
			return null;
		}
		
		public static GameObject Instantiate (GameObject[] originals, Transform parent)
		{
			if(originals.Length > 0)
				return GameObjectHelper.Instantiate(originals[Random.Range(0, originals.Length)], parent);
			return null;
		}
		
		public static GameObject Instantiate (GameObject[] originals, Transform parent, Vector3 offset)
		{
			if(originals.Length > 0)
				return GameObjectHelper.Instantiate(originals[Random.Range(0, originals.Length)], parent, offset);
			return null;
		}


		public static GameObject Instantiate (System.Collections.Generic.List<GameObject> originals)
		{
			// Same random choice over the list's Count; an empty list returns null.
			if(originals.Count > 0)
				return GameObjectHelper.Instantiate(originals[Random.Range(0, originals.Count)]);
			return null;
		}
		
		public static GameObject Instantiate (System.Collections.Generic.List<GameObject> originals, Vector3 position)
		{
			if(originals.Count > 0)
				return GameObjectHelper.Instantiate(originals[Random.Range(0, originals.Count)], position);
			return null;
		}

		public static GameObject Instantiate (System.Collections.Generic.List<GameObject> originals, Transform parent)
		{
			if(originals.Count > 0)
				return GameObjectHelper.Instantiate(originals[Random.Range(0, originals.Count)], parent);
			return null;
		}

		public static GameObject Instantiate (System.Collections.Generic.List<GameObject> originals, Transform parent, Vector3 offset)
		{
			if(originals.Count > 0)
				return GameObjectHelper.Instantiate(originals[Random.Range(0, originals.Count)], parent, offset);
			return null;
		}
		
	} // class
} // namespace

/*
 * On Awake, even in edit mode, recursively applies sortingLayer to every Renderer under this
 * object, or only its own when changeChildren is off.
 */
using UnityEngine;
[ExecuteInEditMode]
public class CustomSortingLayer : MonoBehaviour {

	public int sortingLayer;

	public bool changeChildren = true;

	void Awake()
	{
		Change(gameObject);
	}

	void Change(GameObject go)
	{
		Renderer renderer = go.GetComponent<Renderer>();
		if(renderer != null)
		{
			renderer.sortingLayerID = sortingLayer;
		}

		if(!changeChildren)
			return;
		foreach (Transform t in go.transform)
		{
			Change(t.gameObject);
		}
	}
}

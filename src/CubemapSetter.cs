/*
 * Gives every material with a _Cube property on this object and its children the scene's cubemap,
 * and logs an error if the scene has none.
 */
using UnityEngine;

public class CubemapSetter : MonoBehaviour {

	void Start() {
		AssignCubemap();
	}
	
	public void AssignCubemap() {
		if(SceneParameters.Instance.cubmap) {
			Renderer[] renderers = GetComponentsInChildren<Renderer>();
			foreach(Renderer r in renderers) {
				foreach(Material m in r.materials) {
					if(m.HasProperty("_Cube")) {
						m.SetTexture("_Cube", SceneParameters.Instance.cubmap);
					}
				}
			}
		} else {
			Debug.LogError("cubmap is null", gameObject);
		}
	}
}

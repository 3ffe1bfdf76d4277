/*
 * On Awake, assigns queueValue as the render queue of each material on the first Renderer found.
 */
using UnityEngine;

public class RenderQueue : MonoBehaviour {

	public int queueValue;

	private void Awake() {
		Renderer renderer = this.gameObject.GetComponentInChildren<Renderer>();
		Material[] mats = renderer.materials;
		foreach (var m in mats) {
			m.renderQueue = this.queueValue;
		}
	}
}

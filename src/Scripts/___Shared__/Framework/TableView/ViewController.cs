/*
 * Gives subclasses a RectTransform, fetched with GetComponent on first access and cached.
 */
using UnityEngine;

[RequireComponent(typeof(RectTransform))]
public class ViewController : MonoBehaviour {
	private RectTransform cachedRectTransform;

	public RectTransform CachedRectTransform {
		get {
			if(this.cachedRectTransform == null) {
				this.cachedRectTransform = GetComponent<RectTransform>();
			}
			return this.cachedRectTransform;
		}
	}
}

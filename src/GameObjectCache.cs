/*
 * CacheData snapshots this object's world position, active state, DynamicAsset url and
 * SpriteRenderer sorting; ResetData writes the snapshot back, skipping either component when it is
 * absent.
 */
using UnityEngine;

public class GameObjectCache : MonoBehaviour {

	public Vector3 _postion = Vector3.zero;
	public int _sortingOrder;
	public bool _active;
	public string _sortingLayerName = "Default";
	public string _url = string.Empty;

	public void CacheData()
	{
		_postion = this.gameObject.transform.position;
		_active = this.gameObject.activeSelf;

		DynamicAsset asset =  this.gameObject.GetComponent<DynamicAsset> ();
		if (asset != null) {
			_url = asset.url;
		}

		SpriteRenderer render = this.gameObject.GetComponent<SpriteRenderer> ();
		if (render != null) {
			_sortingOrder = render.sortingOrder;
			_sortingLayerName = render.sortingLayerName;
		}
	}

	/// <summary>
	/// Without an earlier CacheData, this moves the object to the origin, deactivates it and sets
	/// sorting to layer Default, order 0.
	/// </summary>
	public void ResetData()
	{
		this.gameObject.transform.position = _postion;
		this.gameObject.SetActive (_active);

		DynamicAsset asset = this.gameObject.GetComponent<DynamicAsset> ();
		if (asset != null) {
			asset.url = _url;
		}

		SpriteRenderer render = this.gameObject.GetComponent<SpriteRenderer> ();
		if (render != null) {
			render.sortingOrder = _sortingOrder;
			render.sortingLayerName = _sortingLayerName;
		}
	}
}

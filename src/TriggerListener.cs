/*
 * Watches this object's 2D trigger and, when the other object owns one of the listed colliders,
 * raises parameterless and two-object events for enter, stay and exit. The listed colliders sit in
 * a list built at Start and changed by addCollider and removeListenCollider. With triggerOnce, a
 * per-collider flag lets enter fire just once.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;
using System.Linq;

public class TriggerListener : MonoBehaviour {

	[SerializeField]
	public Collider2D[] targetListenColliders = new Collider2D[]{};

	public bool triggerOnce;

	List<Collider2D> m_targetListenColliders;

	/// <summary>
	/// Serializable wrappers let the Inspector show and bind the three events; UnityEventExt2
	/// exists because a generic UnityEvent needs a concrete subclass to serialize.
	/// </summary>
	[System.Serializable]
	public class TriggerListenerCallBackO2{
		public UnityEventExt2 onTriggerEnter2D = new UnityEventExt2();
		public UnityEventExt2 onTriggerStay2D = new UnityEventExt2();
		public UnityEventExt2 onTriggerExit2D = new UnityEventExt2();
	}

	[System.Serializable]
	public class TriggerListenerCallBack
	{
		public UnityEvent onTriggerEnter2D = new UnityEvent();
		public UnityEvent onTriggerStay2D = new UnityEvent();
		public UnityEvent onTriggerExit2D = new UnityEvent();
	}

	public TriggerListenerCallBackO2 callBack2O = new TriggerListenerCallBackO2();

	public TriggerListenerCallBack callBack = new TriggerListenerCallBack();

	private Dictionary<Collider2D,bool> triggerStatus = new Dictionary<Collider2D,bool>();

	// Use this for initialization
	void Start () {
		// With triggerOnce, listing the same collider twice makes Dictionary.Add throw here, and
		// addCollider throws the same way for a collider already listed.
		var added = m_targetListenColliders;
		m_targetListenColliders = targetListenColliders.ToList ();

		if (triggerOnce) {
			foreach (var c in m_targetListenColliders) {
				triggerStatus.Add (c, false);
			}
		}
		if (added != null) {
			m_targetListenColliders.AddRange (added);
		}
	}

	public void addCollider(Collider2D col){
		if (m_targetListenColliders == null) {
			m_targetListenColliders = new List<Collider2D> ();	
		}
		m_targetListenColliders.Add (col);

		if (triggerOnce) {
			triggerStatus.Add (col, false);
		}
	}	
	
	void OnTriggerEnter2D(Collider2D collider){
		Debug.Log("OnTriggerEnter2D");
		for(int i=0;i<m_targetListenColliders.Count;i++){
			Collider2D col = m_targetListenColliders [i];
			// Matching is by GameObject, so any collider on the same object as a listed one
			// counts; without triggerOnce, a collider listed twice fires the callbacks twice.
			if (col.gameObject == collider.gameObject) {
				Debug.Log ("OnTriggerEnter2D "+collider.name);
				bool status = false;
				triggerStatus.TryGetValue (col, out status);
				if (triggerOnce) {
					if (!status) {
						callBack.onTriggerEnter2D.Invoke ();
						// Arguments are the entering object first, then this listener's object.
						callBack2O.onTriggerEnter2D.Invoke (collider.gameObject, gameObject);
						// The flag is never reset, and stay and exit ignore it, so those keep
						// firing.
						triggerStatus [col] = true;
					}
				} else {
					callBack.onTriggerEnter2D.Invoke ();
					callBack2O.onTriggerEnter2D.Invoke (collider.gameObject, gameObject);
				}
			}
		}
	}

	void OnTriggerStay2D(Collider2D collider){
		for(int i=0;i<m_targetListenColliders.Count;i++){
			Collider2D col = m_targetListenColliders [i];
			if (col.gameObject == collider.gameObject) {
				Debug.Log ("OnTriggerStay2D "+collider.name);
				callBack.onTriggerStay2D.Invoke ();
				callBack2O.onTriggerStay2D.Invoke (collider.gameObject, gameObject);
			}
		}
	}

	void OnTriggerExit2D(Collider2D collider){
		for(int i=0;i<m_targetListenColliders.Count;i++){
			Collider2D col = m_targetListenColliders [i];
			if (col.gameObject == collider.gameObject) {
				Debug.Log ("OnTriggerExit2D "+collider.name);
				callBack.onTriggerExit2D.Invoke ();
				callBack2O.onTriggerExit2D.Invoke (collider.gameObject, gameObject);
			}
		}
	}

	//删除指定碰撞器对象
	public void removeListenCollider(Collider2D collider){
		m_targetListenColliders.Remove (collider);
		triggerStatus.Remove (collider);
	}
}


[System.Serializable]
public class UnityEventExt1 : UnityEvent<GameObject>
{
}

[System.Serializable]
public class UnityEventExt2 : UnityEvent<GameObject,GameObject>
{
}

/*
 * Animates a dropped item falling onto a target. It starts the item falling with a small random
 * downward speed and spin. When it enters a collider with the same name as triggerCollider, it
 * raises OnTrigger, turns off gravity and tweens its velocity to zero. Once the tween finishes,
 * the collider and rigidbody are removed so the item stays where it stopped. Leaving that collider
 * first cancels the tween and restores gravity. An item still falling after dropLifeTime raises
 * OnDestory and is destroyed.
 */
using UnityEngine;
using System;
using DG.Tweening;

/// <summary>
/// drop item
/// </summary>
public class DropItem : MonoBehaviour 
{
	/// <summary>
	/// The drop life time.
	/// </summary>
	public float dropLifeTime = 2f;

	/// <summary>
	/// The trigger collider.
	/// </summary>
	public PolygonCollider2D triggerCollider;

	/// <summary>
	/// The body.
	/// </summary>
	private Rigidbody2D body;

	/// <summary>
	/// The tweener.
	/// </summary>
	private Tweener tweener;

	/// <summary>
	/// The now life time.
	/// </summary>
	private float nowLifeTime;

	/// <summary>
	/// The on trigger.
	/// </summary>
	public event Action OnTrigger;

	/// <summary>
	/// Occurs when on destory.
	/// </summary>
	public event Action<GameObject> OnDestory;

	// Use this for initialization
	void Start()
	{
		body = GetComponent<Rigidbody2D> ();
		// The float overload returns a value between -0.8 and -0.1, so the item always starts
		// moving downward.
		body.velocity = new Vector2 (0, UnityEngine.Random.Range (-0.1f, -0.8f));
		// Integer overload: the spin is between -300 and 299 degrees per second.
		body.angularVelocity = UnityEngine.Random.Range (-300, 300);
	}

	void OnTriggerEnter2D(Collider2D col)
	{
		// Colliders are matched by name, so any collider with the same name counts as the target.
		if (col.name == triggerCollider.name)
		{
			if (OnTrigger != null)
			{
				OnTrigger();
			}

			// The item slows to a stop over 0.1 to 1 second. Setting body to null in OnComplete
			// also stops the life-time check in Update, so a settled item is never destroyed.
			tweener = DOTween.To (getVelocity, setVelocity, Vector2.zero, UnityEngine.Random.Range (0.1f, 1f)).OnComplete (() => 
				{
					body = null;
					Destroy(GetComponent<Collider2D>());
					Destroy(GetComponent<Rigidbody2D>());
				});

			body.gravityScale = 0;
		}
	}

	void OnTriggerExit2D(Collider2D col)
	{
		if (col.name == triggerCollider.name)
		{
			// Kill(false) does not complete the tween, so OnComplete does not run and the physics
			// components stay.
			tweener.Kill (false);
			tweener = null;

			// body is null once the tween has already completed and the rigidbody was removed.
			if (body)
			{
				body.gravityScale = 1;
			}
		}
	}

	private Vector2 getVelocity()
	{
		return body.velocity;
	}

	private void setVelocity(Vector2 speed)
	{
		body.velocity = speed;
	}

	void OnTriggerStay2D(Collider2D collider)
	{
	}

	// Update is called once per frame
	void Update () 
	{
		//imitate the object's fall to the ground
		if (gameObject.activeSelf && body != null)
		{
			nowLifeTime += Time.deltaTime;
			if (nowLifeTime >= dropLifeTime)
			{
				// Example: with dropLifeTime 2, an item still moving at y = -0.5 after 2 seconds
				// is destroyed. An item moving at -0.1 is not, and it is checked again on each
				// later frame.
				if (Math.Abs (body.velocity.y) > 0.2f)
				{
					if (OnDestory != null)
					{
						OnDestory(gameObject);
					}
					Destroy (gameObject);
				}
			}
		}
	}
}

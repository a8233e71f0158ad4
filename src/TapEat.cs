/*
 * Lets the player eat a picture by tapping. Each press outside UI draws on the painter at the
 * pointer and plays a bite particle and sound. Releases measure the result through
 * ScreenCaptureRect, and once the value falls below eatDonePercent the class raises onEateDone and
 * stops eating.
 */
using System;
using UnityEngine;
using DG.Tweening;

public class TapEat : MonoBehaviour {
	public RenderTexturePainter painter;
	public event Action onEateDone;
	public ScreenCaptureRect screenCaptureRect;
	private GameObject bitParticle;
	private float lastCaculatePercentTime;
	public bool enableEat = true;

	[Range(0.01f, 0.5f)]
	public float eatDonePercent = 0.1f;

	// Use this for initialization
	void Start () {
		// Divides the brush scale by the painter's x scale. For a painter scaled 2, the brush
		// scale is halved.
		painter.brushScale *= 1 / painter.transform.localScale.x;
		bitParticle = GameObject.Instantiate(Resources.Load<GameObject>("Particle2/Prefab/Bit"));
		bitParticle.transform.parent = transform;
		bitParticle.GetComponent<Particle2DSystem>().sortingLayerName = "Game";
		bitParticle.GetComponent<Particle2DSystem>().sortingOrder = 100;
		bitParticle.GetComponent<Particle2DSystem>().playOnAwake = false;
	}

	private void caculatePercent() {
		float perent = screenCaptureRect.CaculateTransparentPercent(gameObject.name);
		Debug.Log(perent.ToString());
		if (perent < eatDonePercent) {
			if (onEateDone != null) {
				onEateDone();
			}
			enableEat = false;
		}
	}

	public void ClearPainter () {
		painter.ClearCanvas();
	}

	void Update () {
		if (!enableEat) {
			return;
		}
		if (Input.GetMouseButtonDown(0) && !InputUtil.CheckMouseOnUI() && painter) {
			painter.ClickDraw (Input.mousePosition, null, null, painter.brushScale, null, null);
			Vector3 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			bitParticle.transform.position = new Vector3(pos.x, pos.y, 0);
			bitParticle.GetComponent<Particle2DSystem>().Play();

			AudioManager.Instance.PlaySoundEffect(AudioPathManager.Instance.GetSoundPath("BITE.mp3"));
		}

		if (Input.GetMouseButtonUp(0)) {
			if (painter) {
				painter.EndDraw();
			}
			// Checks run at most once per 0.8 s. Because lastCaculatePercentTime starts at 0, a
			// release at 0.5 s is not checked but one at 1.0 s is.
			if (Time.time - lastCaculatePercentTime > .8f) {
				lastCaculatePercentTime = Time.time;
				caculatePercent();
			}
		}
	}
}

/*
 * Tutorial finger hint. Each instance flips through the fingers sprites every 0.5 s. The static
 * helpers run looping DOTween sequences on a finger transform (jump, slide, or bob up and down),
 * each tagged with that transform as its id, so a new call or HideFinger first kills the loop
 * already running.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class FingerScript : MonoBehaviour {
	public Material Mat;
	public Sprite[] fingers;
	public Sprite clickEffect;
	public SpriteRenderer ClickEffectRender;
	public SpriteRenderer m_Render;
	private float m_DeltaTime;
	private int m_Count;
	private float INTERVAL=0.5f;
	void Start()
	{
		m_Render.material = Mat;
	}
	// Update is called once per frame
	void Update () {
		m_DeltaTime += Time.deltaTime;
		// Nothing happens without sprites. The timer is reset to 0 rather than reduced, so time
		// beyond the interval is dropped.
		if(fingers.Length > 0 && m_DeltaTime > INTERVAL){
			// The modulo wraps the index, so with 3 sprites the frames run 0, 1, 2, 0.
			m_Render.sprite = fingers[m_Count%fingers.Length];
			m_DeltaTime = 0;
			m_Count ++;
		}
	}
	public static void doJumpFinger(Transform finger, Vector3 startPost, Vector3 endPost, float time=1.4f)
	{
		// Keeps the finger's own z so that only x and y move.
		Vector3 startPos = new Vector3(startPost.x,startPost.y,finger.position.z);
		Vector3 endPos = new Vector3(endPost.x,endPost.y,finger.position.z);
		// Killing without completing stops any earlier loop on this transform where it is, and the
		// position is then reset.
		DOTween.Kill(finger,false);
		finger.position = startPos;
		finger.gameObject.SetActive(true);
		Sequence sequence = DOTween.Sequence();
		// Each loop shows the renderer, jumps once with height 2 to the end point, hides it, snaps
		// back and waits 2 s. The loop repeats until it is killed by id, so the default cycle is
		// 1.4 + 2 = 3.4 s.
		sequence.AppendCallback(()=>{
			finger.GetComponentInChildren<SpriteRenderer>().enabled = true;
		}).Append(finger.DOJump(endPos, 2f, 1, time).SetEase(Ease.Linear)).AppendCallback(()=>{
			finger.GetComponentInChildren<SpriteRenderer>().enabled = false;
			finger.position = startPos;
		}).AppendInterval(2.0f).SetId(finger).SetLoops(-1);
	}
	public static void doMoveFinger(Transform finger, Vector3 startPost, Vector3 endPost, float time=1.4f)
	{
		Vector3 startPos = new Vector3(startPost.x,startPost.y,finger.position.z);
		Vector3 endPos = new Vector3(endPost.x,endPost.y,finger.position.z);
		DOTween.Kill(finger,false);
		finger.position = startPos;
		finger.gameObject.SetActive(true);
		Sequence sequence = DOTween.Sequence();
		sequence.AppendCallback(()=>{
			finger.GetComponentInChildren<SpriteRenderer>().enabled = true;
		}).Append(finger.DOMove(endPos, time, false).SetEase(Ease.Linear)).AppendCallback(()=>{
			finger.GetComponentInChildren<SpriteRenderer>().enabled = false;
			finger.position = startPos;
		}).AppendInterval(2.0f).SetId(finger).SetLoops(-1);
	}
	public static void doUpdownFinger(Transform finger, Vector3 pos)
	{
		DOTween.Kill(finger,false);
		finger.GetComponentInChildren<SpriteRenderer>().enabled = true;
		Vector3 startPos = new Vector3(pos.x,pos.y,finger.position.z);
		finger.position = startPos;
		finger.gameObject.SetActive(true);
		Sequence sequence = DOTween.Sequence();
		// finger.position is read while the sequence is built, so the finger rises 0.2 from pos
		// and comes back, taking 1 s per loop.
		sequence.Append(finger.DOMove(finger.position + new Vector3(0, 0.2f, 0), 0.5f, false).SetEase(Ease.Linear)).Append(finger.DOMove(finger.position, 0.5f, false).SetEase(Ease.Linear)).SetLoops(-1).SetId(finger);
	}
	public static void HideFinger()
	{
		// GameObject.Find only returns an active object named "finger", so a finger that is
		// already hidden is not found.
		GameObject finger =GameObject.Find("finger");
		if(finger!=null)
		{
			DOTween.Kill(finger.transform,false);
			finger.gameObject.SetActive(false);
		}
	}
	public static void HideFinger(GameObject fingerObject)
	{
		if(fingerObject != null)
		{
			DOTween.Kill(fingerObject.transform,false);
			fingerObject.gameObject.SetActive(false);
		}
	}

}

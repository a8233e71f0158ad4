/*
 * Every frame after updates, and in the editor too, turns the mask and texture rectangles from
 * this object's local space into world-space vectors. It writes them to each material's _ClipRect
 * and _ClipRect2 shader properties, plus an optional mask texture. Both rectangles go through one
 * translate-rotate-scale matrix built from the transform, so the mask follows the object's
 * rotation. A gizmo draws the mask rectangle in the scene view.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SpriteTextureRectMaskRotation : MonoBehaviour {
    public Material[] maskMaterials;
	/// <summary>
	/// Local-space rectangles, multiplied by the transform's lossy scale; the default covers one
	/// unit up and right from the pivot.
	/// </summary>
	public Rect maskSize = new Rect(0,0,1,1);
	public Rect textureSize = new Rect(0,0,1,1);

	/// <summary>
	/// When set, the texture rectangle is scaled and offset but not rotated, and is stored as
	/// origin plus size rather than as two corners.
	/// </summary>
	public bool isTextureMask; 

	Vector4 m_TextureRect;
	Vector4 m_rect ;

	public Texture2D maskTexture;

	// Use this for initialization
	void Start () {
		Clip ();
	}

	// Update is called once per frame
	void LateUpdate () {
		// Running in LateUpdate picks up transform changes made during this frame's Update calls.
		Clip ();
	}

	void Clip(){
		if( maskMaterials!=null ){

			///texture rect
			if (isTextureMask) {
				// Example: textureSize (0,0,1,1), scale 2 and position (3,4) give (3,4,2,2), that
				// is origin and size.
				m_TextureRect.x = textureSize.x*transform.lossyScale.x + transform.position.x;
				m_TextureRect.y = textureSize.y*transform.lossyScale.y + transform.position.y;
				m_TextureRect.z = textureSize.width*transform.lossyScale.x;
				m_TextureRect.w = textureSize.height*transform.lossyScale.y;
			} else {
				Vector3 position = transform.position;
				Matrix4x4 m = Matrix4x4.TRS (position, transform.rotation, transform.lossyScale);

				Vector3 v1 = new Vector3 (textureSize.x,textureSize.y,0.0f);
				v1 = m.MultiplyPoint3x4(v1);
				// Here the vector holds two transformed corners; with no rotation and the same
				// numbers these are (3,4) and (5,6).
				m_TextureRect.x = v1.x;
				m_TextureRect.y = v1.y;
				v1 = new Vector3 (textureSize.x+textureSize.width,textureSize.y+textureSize.height,0.0f);
				v1 = m.MultiplyPoint3x4(v1);
				m_TextureRect.z = v1.x;
				m_TextureRect.w = v1.y;
			}

			///mask rect
			Vector3 tarPivot = transform.position;
			Matrix4x4 tarMat = Matrix4x4.TRS (tarPivot, transform.rotation, transform.lossyScale);
			Vector3 tarV1 = new Vector3(maskSize.x, maskSize.y, 0.0f);
				tarV1 = tarMat.MultiplyPoint3x4(tarV1);
				m_rect.x = tarV1.x;
				m_rect.y = tarV1.y;
				tarV1 = new Vector3(maskSize.x + maskSize.width, maskSize.y + maskSize.height, 0.0f);
				tarV1 = tarMat.MultiplyPoint3x4(tarV1);
				m_rect.z = tarV1.x;
				m_rect.w = tarV1.y;

			// The four local corners, bottom-left, top-left, top-right, bottom-right for a
			// positive size, are carried into world space.
			Vector3[] ary_vectices = new Vector3[4];
			ary_vectices[0] = new Vector3(maskSize.x,  maskSize.y);
			ary_vectices[1] = new Vector3(maskSize.x,maskSize.y+maskSize.height);
				ary_vectices[2] = new Vector3(maskSize.x+maskSize.width, maskSize.y + maskSize.height);
				ary_vectices[3] = new Vector3(maskSize.x+maskSize.width,maskSize.y);
			for (int i = 0; i < ary_vectices.Length; i++) {
				ary_vectices [i] = tarMat.MultiplyPoint3x4(ary_vectices[i]);
			}

			m_rect.x = GetMinX(ary_vectices);
			if(maskSize.height >= 0.0f)
			{
				m_rect.y = GetMinY(ary_vectices);
				m_rect.w = GetMaxY(ary_vectices);
			}
			else
			{
				m_rect.y = GetMaxY(ary_vectices);
				m_rect.w = GetMinY(ary_vectices);
			}

			m_rect.z = GetMaxX(ary_vectices);
			
			// Null entries are skipped; the values go onto Material objects, so every renderer
			// sharing one of them clips the same way.
			for(int i=0; i<maskMaterials.Length; i++){
				if( maskMaterials[i] ){
					maskMaterials[i].SetVector("_ClipRect", m_TextureRect);
					maskMaterials[i].SetVector("_ClipRect2", m_rect);
					if(maskTexture != null)
						maskMaterials[i].SetTexture("_MaskTex" , maskTexture);
				}
			}
		}
	}

	private float GetMaxX(Vector3[] pVector)
	{ 
		float fMax = pVector[0].x;
		for (int i = 0; i < pVector.Length; i++)
		{
			if(pVector[i].x > fMax)
			{
				fMax = pVector[i].x;
			}
		}
		return fMax;
	}

	private float GetMinX(Vector3[] pVector)
	{
		float fMin = pVector[0].x;
		for (int i = 0; i < pVector.Length; i++)
		{
			if(pVector[i].x < fMin)
			{
				fMin = pVector[i].x;
			}
		}
		return fMin;
	}

	private float GetMaxY(Vector3[] pVector)
	{ 
		float fMax = pVector[0].y;
		for (int i = 0; i < pVector.Length; i++)
		{
			if(pVector[i].y > fMax)
			{
				fMax = pVector[i].y;
			}
		}
		return fMax;
	}

	private float GetMinY(Vector3[] pVector)
	{
		float fMin = pVector[0].y;
		for (int i = 0; i < pVector.Length; i++)
		{
			if(pVector[i].y < fMin)
			{
				fMin = pVector[i].y;
			}
		}
		return fMin;
	}

	void OnDrawGizmos() {

		Rect rt = maskSize;

		Gizmos.color = Color.red;
		Vector3 position = transform.position; 
		Matrix4x4 m = Matrix4x4.TRS( position, transform.rotation, transform.lossyScale );
		Matrix4x4 oldMatrix = Gizmos.matrix;
		// Multiplying into Gizmos.matrix draws in the object's rotated and scaled space; restoring
		// it afterwards keeps later gizmos in world space.
		Gizmos.matrix *= m;
		// The cube is centred on the rectangle's middle so its corner lands on (x, y) like the
		// mask; the 0.1 depth keeps it visible.
		Gizmos.DrawWireCube(new Vector3(rt.x,rt.y , 0)+new Vector3(rt.width*0.5f, rt.height*0.5f, 0), new Vector3(rt.width,rt.height,0.1f));

		Gizmos.matrix = oldMatrix;

	}
}

/*
 * Runs setup steps on its own object, chosen by inspector flags. Awake may destroy it, reparent
 * it, copy another transform, zero its position, rotation or scale, size and fade its NGUI widget,
 * or tilt it. Start may deactivate it, zero its scale, enable its renderer or rewind its tween.
 * Later steps in Awake overwrite earlier ones.
 */
using UnityEngine;

public class ResetToZero : MonoBehaviour {

	public Transform reParent;
	public Transform copyTransform;
	public bool destroyOnAwake;
	public bool editorOnly;	
	public bool resetPositionToZero = true;
	public bool resetTween;
	public bool resizeToBorder;
	public bool resetRotationToZero;
	public bool setAlphaToZero;
	public bool setStartXRot;
	public bool turnOnRenderer;
	public float xRot;
	public bool scaleToZero;
	public bool scaleToZeroAtStart;
	public bool deactivateOnStart;
	public int offsetY;
	public int offsetX;
	public bool flipYonPc;
	public bool flipZonPc;
	public bool flipYonIOS;
	public bool flipZonIOS;

	void Awake () {
		
		if (destroyOnAwake) {
			Destroy(this.gameObject);	
		}
		else {
			// Destroy only takes effect at the end of the frame, so an editorOnly object still
			// runs the steps below.
			if (!Application.isEditor) {
				if (editorOnly) {
					Destroy(this.gameObject);	
				}
			}
			
			if (reParent) {
				this.transform.parent = reParent;	
			}
			if (copyTransform) {
				this.transform.position = copyTransform.position;	
				this.transform.localRotation = copyTransform.localRotation;	
				this.transform.localScale = copyTransform.localScale;	
			}
			
			// Runs after copyTransform and replaces the copied position with (offsetX, offsetY, 0)
			// in parent space; this flag is on by default.
			if (resetPositionToZero) {
				this.transform.localPosition = new Vector3(this.offsetX, this.offsetY, 0f);
			}
			if (resetRotationToZero) {
				this.transform.localEulerAngles = Vector3.zero;
			}
			if (resizeToBorder) {
				UIWidget widget = this.GetComponent<UIWidget>();
				UIRoot root = GameObject.Find("2D_UI").GetComponent<UIRoot>();
				int height = root.activeHeight;
				// With an active height of 720, the widget becomes 740 tall by 1100 wide.
				widget.height = height+20;
				widget.width = 1100;
			}
			if (scaleToZero) {
				this.transform.localScale = Vector3.zero;
			}
			if (setStartXRot) {
				// Tilts by xRot degrees about Vector3.left.
				this.transform.Rotate(Vector3.left,xRot);
			}
			if (setAlphaToZero) {
				this.GetComponent<UIWidget>().alpha = 0f;	
			}
		}
	}
	
	void Start () {
		if (deactivateOnStart) {
			NGUITools.SetActive(this.gameObject, false);
		}
		if (scaleToZeroAtStart) {
			Debug.Log("scale: "+this.transform.name);
			this.transform.localScale = Vector3.zero;
		}
		if (turnOnRenderer) {
			this.transform.GetComponent<Renderer>().enabled = true;
		}
		if (resetTween) {
			UITweener tweener =this.GetComponent<UITweener>();
			if(tweener){
				tweener.ResetToBeginning();
				tweener.enabled = false;
			}
		}
	}
	
	void Update () {
	
	}
}

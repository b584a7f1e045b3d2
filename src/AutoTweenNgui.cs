/*
 * Replays the object's NGUI tween from its start whenever the object is enabled and, if set,
 * reverses it and a second tween on click.
 */
using UnityEngine;

public class AutoTweenNgui : MonoBehaviour {
	/// <summary>
	/// Taken from this object in Awake; OnEnable does nothing if there is none.
	/// </summary>
	UITweener tween;
	public bool reverseOnClick;

	public UITweener reverseToo;

	void Awake()
	{
		tween = gameObject.GetComponent<UITweener>();
	}

	public void OnEnd()
	{
		Debug.Log("End");
	}

	void OnClick()
	{
		if (reverseOnClick)
		{
			tween.PlayReverse();
			if (reverseToo)
			{
				reverseToo.PlayReverse();
			}
		}
	}

	void OnEnable()
	{
		if (tween)
		{
			VRButton button = GetComponent<VRButton>();
			if (button)
			{
				button.Active = true;
			}
			tween.ResetToBeginning();
			tween.PlayForward();
		}
	}

	void OnDisable()
	{
	}
}

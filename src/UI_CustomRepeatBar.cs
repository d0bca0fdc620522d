/*
 * Shows a count as a row of point images: the first v points get the second sprite and the rest
 * the first, so slot needs at least two sprites.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_CustomRepeatBar : MonoBehaviour {

	[SerializeField]
	private Image[] points;
	[SerializeField]
	private Sprite[] slot;

	void Awake(){
		for (int i = 0; i < points.Length; i++) {
			points [i].sprite = slot [0];
		}
	}

	public void SetValue(int v){
		for (int i = 0; i < points.Length; i++) {
			// Example: with five points, v = 3 fills points 0 to 2; v of 0 or less fills none, and
			// v at or above the count fills all.
			if (i < v) {
				points [i].sprite = slot [1];
			} else {
				points [i].sprite = slot [0];
			}
		}
	}

}

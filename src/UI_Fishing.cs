/*
 * Fishing minigame overlay. Speed changes from the fishing controller tween the target along the
 * bar, BallPosition places the ball at once, and Hit shows or hides the good marker, which
 * BeginFishing clears.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;

public class UI_Fishing : UI_Panel {

	[SerializeField]
	private Transform ball;
	[SerializeField]
	private Transform target;
	[SerializeField]
	private Image good;
	[SerializeField]
	private TextMeshProUGUI distanceText;

	void Start(){
		GameController.instance.fishing.onSpeedChanged += GameController_instance_fishing_onSpeedChanged;
		CanvasOn (false);
	}

	void GameController_instance_fishing_onSpeedChanged (Vector2 position){
		// Positions are scaled by 88 along x, with y forced to 0: x = 0.5 moves the target to 44
		// and x = -1 to -88, over 0.4 seconds.
		position.x *= 88.0f;
		position.y = 0.0f;
		target.DOLocalMove (position, 0.4f);
	}

	public void BeginFishing(float hitRate, float missRate){
		CanvasOn ();
		good.enabled = false;
	}

	public void Distance(float distance){
		// Example: 12.5 shows as "12.5 m".
		distanceText.text = distance + " m";
	}

	public void BallPosition(float x){
		var pos = new Vector2 (x * 88.0f, 0.0f);
		ball.localPosition = pos;
	}

	public void EndFishing(){
		CanvasOn (false);
	}

	public void Hit (bool hit){
		good.enabled = hit;
	}

}

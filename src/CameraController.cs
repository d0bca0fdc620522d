using UnityEngine;

/// <summary>
/// Follows the player, kept inside the bounds of the current map when bounds are set.
/// </summary>
public class CameraController : MonoBehaviour
{
	Transform myTransform;
	bool bounded;
	float minX, maxX, minY, maxY;

	void Awake()
	{
		myTransform = transform;
	}

	void LateUpdate()
	{
		if (GameController.instance.player != null)
			CenterOnMe(GameController.instance.player.MyPosition);
	}

	public void CenterOnMe(Vector2 position)
	{
		if (bounded)
		{
			position.x = Mathf.Clamp(position.x, minX, maxX);
			position.y = Mathf.Clamp(position.y, minY, maxY);
		}
		myTransform.position = new Vector3(position.x, position.y, -10f);
	}

	public void SetBounds(float minX, float maxX, float minY, float maxY)
	{
		bounded = true;
		this.minX = minX;
		this.maxX = maxX;
		this.minY = minY;
		this.maxY = maxY;
	}
}

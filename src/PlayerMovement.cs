/*
 * Drives a player avatar's movement each frame. For the local player it reads movement and aim
 * axes from ControlFreak2 input, sets the Rigidbody2D velocity from base, terrain, extra, potion
 * and mount speed factors, and updates facing and weapon direction. For a remote player it eases
 * the transform toward the position received through Photon serialization. The speed factors come
 * from PlayerController events subscribed in Start and removed in OnDestroy. When the integer tile
 * position changes, the tile is checked for water and the map chunk there is loaded, and movement
 * stops whenever play is inactive, a menu is open or Pause is set.
 */
using UnityEngine;
using ControlFreak2;
using MovementEffects;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

public class PlayerMovement : MonoBehaviour
{
	//Constants
	private const float m_WaterSpeedModifier = 0.5f;
	private const float m_DefaultSpeedModifier = 1f;
	public ObscuredFloat m_MoveSpeed;//Total possible movement speed for the player.
	public delegate void OnMoved();
	/// <summary>
	/// Raised once per frame in which the local player has nonzero movement input.
	/// </summary>
	public static event OnMoved onMoved;
	#region Editor Variables
	[SerializeField] PlayerWeapon myWeapon;
	[SerializeField] Animator anim;
	[SerializeField] SpriteRenderer shadowSprite;
	[SerializeField] SpriteRenderer[] legsSprite;
	[SerializeField] Animator mountAnim;
	#endregion
	private PlayerController player;
	private Rigidbody2D myRigidBody;
	//Movement Variables
	private MapController map;
	/// <summary>
	/// Terrain factor that CheckTile sets to 0.5 on water and 1 elsewhere.
	/// </summary>
	private ObscuredFloat speedModifier = 1f;
	private float mountSpeed = 1f;

	private Transform myTransform;

	private GameController gc;

	private int currentTileInt;
	/// <summary>
	/// Truncated position of the last map check; CheckAndSyncMap runs again only when the current
	/// truncated x or y differs from these.
	/// </summary>
	private int lastX;
	private int lastY;

	[SerializeField] private FaceDirection faceDirection;
	public bool attackDown;
	private float extraSpeedModifier;
	private bool mounted;
	private int potionSpeed;
	private bool paused;

	private Sfx gallopSound;

	void Awake()
	{
		myTransform = transform;
		player = GetComponent<PlayerController>();
		myRigidBody = GetComponent<Rigidbody2D>();
	}

	void Start()
	{
		gc = GameController.instance;
		map = gc.map;
		player.onExtraSpeedChanged += new PlayerController.OnExtraSpeedChanged(OHandleOnExtraSpeedChanged);
		player.onMounted += Gc_player_onMounted;
		player.onPotionSpeedChange += HandleOnPotionSpeed;
	}

	void OnDestroy()
	{
		if (player != null)
		{
			player.onExtraSpeedChanged -= new PlayerController.OnExtraSpeedChanged(OHandleOnExtraSpeedChanged);
			player.onMounted -= Gc_player_onMounted;
			player.onPotionSpeedChange -= HandleOnPotionSpeed;
		}
	}

	/// <summary>
	/// Stores the mount's speed factor and ride sound. While mounted the first leg sprite is hidden
	/// and the second kept; dismounting shows both.
	/// </summary>
	private void Gc_player_onMounted(bool mounted, float speed, Sfx rideSound)
	{
		this.mounted = mounted;
		mountSpeed = speed;
		gallopSound = rideSound;
		if (!mounted)
		{
			legsSprite[0].enabled = true;
			legsSprite[1].enabled = true;
		}
		else
		{
			legsSprite[0].enabled = false;
			legsSprite[1].enabled = true;
		}
	}

	private Vector2 syncPosition;
	private Vector2 moveFaceDirection;
	private Vector2 moveDirection;
	/// <summary>
	/// The writer sends position, aim direction, then movement direction, and the reader takes them
	/// in that order. The first vector after position therefore drives HandleFaceDirection, and the
	/// second drives HandleMovement or, when zero, StopMovement.
	/// </summary>
	public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
	{
		if (stream.isWriting)
		{
			//Sending position
			stream.SendNext(myTransform.position);
			stream.SendNext(moveFaceDirection);
			stream.SendNext(moveDirection);
		}
		else
		{
			syncPosition = (Vector3)stream.ReceiveNext();
			Vector2 newDirection = (Vector2)stream.ReceiveNext();
			if (newDirection != Vector2.zero)
				HandleFaceDirection(newDirection);
			Vector2 newFaceDirection = (Vector2)stream.ReceiveNext();
			if (newFaceDirection != Vector2.zero)
				HandleMovement(newFaceDirection);
			else
				StopMovement();
		}
	}

	void Update()
	{
		if (gc.IsPlaying(true) && !gc.hud.MenuActive && !paused)
		{
			if (player.Mine)
			{
				ArrowKeyMove();

				AttackDetect();
			}
			else
			{
				// A remote player more than 3 units from the synced position (compared squared,
				// against 9) snaps to it. A closer one lerps 10 times deltaTime of the gap per
				// frame, about 0.16 at 60 fps.
				if (Vector2.SqrMagnitude(player.MyPosition - syncPosition) >= 3f * 3f)
				{
					player.MyTransform.position = syncPosition;
				}
				else
				{
					player.MyTransform.position = Vector2.Lerp(player.MyPosition, syncPosition, Time.deltaTime * 10f);
				}
				player.DoUpdateZ();

			}
		}
		else
		{
			StopMovement();
		}
	}

	void AttackDetect()
	{
		// ATTACKING is toggled only while the weapon lock is on: button down sets it and button up
		// clears it.
		if (PlayerWeapon.WEAPONLOCK)
		{
			if (!PlayerWeapon.ATTACKING && ControlFreak2.CF2Input.GetButtonDown("Attacking"))
			{
				PlayerWeapon.ATTACKING = true;
			}
			else if (PlayerWeapon.ATTACKING && ControlFreak2.CF2Input.GetButtonUp("Attacking"))
			{
				PlayerWeapon.ATTACKING = false;
			}
		}
	}

	void ArrowKeyMove()
	{
		moveDirection.x = CF2Input.GetAxis("Horizontal");
		moveDirection.y = CF2Input.GetAxis("Vertical");
		// Aim axes are read apart from movement, so zero aim input leaves the current facing
		// unchanged.
		moveFaceDirection.x = CF2Input.GetAxis("WHorizontal");
		moveFaceDirection.y = CF2Input.GetAxis("WVertical");

		if (moveDirection != Vector2.zero)
		{
			HandleMovement(moveDirection);
			if (onMoved != null)
			{
				onMoved();
			}
		}
		else
		{
			StopMovement();
		}

		if (moveFaceDirection != Vector2.zero)
			HandleFaceDirection(moveFaceDirection);

	}

	public bool Pause
	{
		set
		{
			paused = value;
		}
	}

	void OHandleOnExtraSpeedChanged(float extra)
	{
		extraSpeedModifier = extra;
	}

	void HandleOnPotionSpeed(int potionSpeed)
	{
		this.potionSpeed = potionSpeed;
	}

	float SpeedModifier
	{
		get { return speedModifier; }
	}

	float ExtraSpeed
	{
		// Bonuses add rather than multiply, so extra 0.2 with potion 1 gives 2.2.
		get { return (1f + extraSpeedModifier + potionSpeed); }
	}

	float MountSpeed
	{
		get { return mountSpeed; }
	}

	float MoveSpeed
	{
		get { return m_MoveSpeed; }
	}

	/// <summary>
	/// Resets only the speed factor to 1; the mounted flag and leg sprites are left as they are.
	/// </summary>
	public void Dismount()
	{
		mountSpeed = 1f;
	}

	void HandleMovement(Vector2 moveDirection)
	{
		try
		{
			anim.SetBool(Definitions.anim_Moving, true);
			if (mounted)
			{
				mountAnim.SetBool(Definitions.anim_Moving, true);
				PlayGallop();
			}

			if (player.Mine)
			{
				// Scaling by 20 and then clamping to length 1 turns small analog input into full
				// speed while keeping the direction. For example, (0.03, 0.04) becomes (0.6, 0.8).
				moveDirection *= 20f;
				moveDirection = Vector3.ClampMagnitude(moveDirection, 1);

				myRigidBody.velocity = moveDirection * MoveSpeed * SpeedModifier * ExtraSpeed * MountSpeed;
				player.DoUpdateZ();
			}
			player.DoRoundMyPosition();

			// Map checks run only for the local player, and not in OtherMode, to avoid reloading
			// chunks on every frame of movement.
			if (!gc.multiplayer.OtherMode && player.Mine)
			{
				if (lastX != (int)myTransform.position.x || lastY != (int)myTransform.position.y)
				{
					CheckAndSyncMap();
				}



			}

			// When offline, the current chunk is set from the last checked coordinates, which may
			// trail the live position by a tile.
			if (!gc.multiplayer.online)
			{
				map.MyCurrentChunk(lastX, lastY);
			}

		}
		catch (System.NullReferenceException)
		{

		}
	}

	void CheckAndSyncMap()
	{
		lastX = (int)myTransform.position.x;
		lastY = (int)myTransform.position.y;
		CheckTile();
		map.LoadChunkData(lastX, lastY, map.CurrentFloor, false);
	}

	bool galloping;
	/// <summary>
	/// The galloping flag lets the ride sound start at most once per second; _GallopWait clears it
	/// after 1 s.
	/// </summary>
	void PlayGallop()
	{
		if (!galloping)
		{
			galloping = true;
			GameController.instance.sound.PlaySfx(gallopSound);
			Timing.RunCoroutine(_GallopWait());
		}
	}

	IEnumerator<float> _GallopWait()
	{
		yield return Timing.WaitForSeconds(1f);
		galloping = false;
	}

	public void HandleFaceDirection(Vector2 moveFaceDirection)
	{
		myWeapon.UpdatePosition(moveFaceDirection);
		// Uses the same scale-and-clamp as movement, so the facing sectors below work on a vector
		// of length 1 or less.
		moveFaceDirection *= 20f;
		moveFaceDirection = Vector3.ClampMagnitude(moveFaceDirection, 1);

		UpdateFaceDirection(moveFaceDirection);
	}

	void CheckTile()
	{
		// Water halves speed through speedModifier and hides the shadow and both legs. Leaving
		// water restores the sprites according to the mount state.
		currentTileInt = map.TileType(myTransform.position, -1, true);
		if (TilesetHelpers.IsWater(currentTileInt))
		{
			speedModifier = m_WaterSpeedModifier;
			shadowSprite.enabled = false;
			legsSprite[0].enabled = false;
			legsSprite[1].enabled = false;
		}
		else
		{
			if (mounted)
			{
				legsSprite[0].enabled = false;
				legsSprite[1].enabled = true;
			}
			else
			{
				legsSprite[0].enabled = true;
				legsSprite[1].enabled = true;
				shadowSprite.enabled = true;
			}

			speedModifier = m_DefaultSpeedModifier;
		}
	}

	void UpdateFaceDirection(Vector2 weaponDirection)
	{
		// While attackDown is set, facing and weapon direction stay frozen.
		if (attackDown) { return; }

		bool flipx = false;
		bool flipy = false;

		var absX = weaponDirection.x;
		var absY = weaponDirection.y;

		// The animator Direction is 0 for left and 1 for right or straight up or down.
		if (weaponDirection.x < 0f)
		{
			absX *= -1;
			flipx = true;
			anim.SetFloat(Definitions.anim_Direction, 0);
			if (mounted)
				mountAnim.SetFloat(Definitions.anim_Direction, 0);

		}
		else
		{
			anim.SetFloat(Definitions.anim_Direction, 1);
			if (mounted)
				mountAnim.SetFloat(Definitions.anim_Direction, 1);
		}

		if (weaponDirection.y < 0f)
		{
			absY *= -1;
			flipy = true;
		}

		// When horizontal dominates, left or right is chosen, turning diagonal if vertical passes
		// 0.33; otherwise up or down, turning diagonal if horizontal passes 0.33. For example,
		// (-0.9, 0.4) gives TopLeft.
		if (absX > absY)
		{
			if (flipx)
			{
				if (weaponDirection.y > .33f)
				{
					faceDirection = FaceDirection.TopLeft;
				}
				else if (weaponDirection.y < -.33f)
				{
					faceDirection = FaceDirection.BottomLeft;
				}
				else
				{
					faceDirection = FaceDirection.Left;
				}
			}
			else
			{
				if (weaponDirection.y > .33f)
				{
					faceDirection = FaceDirection.TopRight;

				}
				else if (weaponDirection.y < -.33f)
				{
					faceDirection = FaceDirection.BottomRight;
				}
				else
				{
					faceDirection = FaceDirection.Right;

				}
			}
		}
		else if (flipy)
		{
			if (weaponDirection.x > .33f)
			{
				faceDirection = FaceDirection.BottomRight;
			}
			else if (weaponDirection.x < -.33f)
			{
				faceDirection = FaceDirection.BottomLeft;
			}
			else
			{
				faceDirection = FaceDirection.Down;

			}
		}
		else
		{
			if (weaponDirection.x > .33f)
			{
				faceDirection = FaceDirection.TopRight;
			}
			else if (weaponDirection.x < -.33f)
			{
				faceDirection = FaceDirection.TopLeft;
			}
			else
			{
				faceDirection = FaceDirection.Up;

			}
		}
		myWeapon.ChangeWeaponDirection(faceDirection);
	}

	public FaceDirection FaceDirection { get { return faceDirection; } }

	public void StopMovement()
	{
		// Does nothing until all four references are set, so an early call from Update or
		// serialization does no harm.
		if (gc == null || anim == null || mountAnim == null || myRigidBody == null) { return; }

		anim.SetBool(Definitions.anim_Moving, false);
		if (mounted)
		{
			mountAnim.SetBool(Definitions.anim_Moving, false);
		}
		if (!gc.multiplayer.online)
		{

			// The gallop sound is stopped only when offline.
			gc.sound.StopSfx(Sfx.gallop);
		}
		myRigidBody.velocity = Vector2.zero;
	}
}

/*
 * Runs the item held in the player's hand. When the hotbar slot changes it swaps the sprite, hit
 * radius, collider offset and cooldown, and it turns the arm to match the player's facing. For the
 * owning player, Update reads the static ATTACKING flag and runs Attack, which is gated by
 * coolingDown. Attack first circle-casts for targets and, if nothing was hit, falls back to the
 * item's own use: missiles, placing, tools, consumables, mounts, pets or tile interaction. Copies
 * of other players are driven through WeaponSync, the attacking field and syncRotation, and they
 * replay swings with SyncAttacking.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using MovementEffects;
using CodeStage.AntiCheat.ObscuredTypes;

public class PlayerWeapon : MonoBehaviour
{
    /// <summary>
    /// Cooldown in seconds used with empty hands; WeaponChanged(null) restores it.
    /// </summary>
    private const float handsCoolDownSpeed = 0.35f;
    /// <summary>
    /// Lerp factor, so each call moves the arm a quarter of the remaining angle toward its target.
    /// </summary>
    private const float WEAPONROTATESPEED = 0.25f;
    /// <summary>
    /// Per-axis clamp for UpdatePosition, also used as the distance the hit and stair circle casts
    /// travel.
    /// </summary>
    private const float WEAPONRANGE = 0.05f;
    private const float COLLIDERFLASHSPEED = 0.05f;

    [SerializeField]
    private SpriteRenderer sprite;
    [SerializeField]
    private SpriteRenderer weaponArmSprite;
    [SerializeField]
    private Transform weaponSpriteTransform;
    [SerializeField]
    private Transform actualWeaponSpriteTransform;
    [SerializeField]
    private Transform actionSpot;
    [SerializeField]
    private Transform weaponSpot;
    [SerializeField]
    private Transform weaponSpotDummy;
    [SerializeField]
    private Sprite armSprite;

    /// <summary>
    /// Seconds between swings, taken from the asset's UseCoolDown; swingSpeed is derived from it in
    /// WeaponChanged.
    /// </summary>
    ObscuredFloat coolDownSpeed = handsCoolDownSpeed;
    /// <summary>
    /// Duration passed to DOPunchRotation for the swing animation.
    /// </summary>
    ObscuredFloat swingSpeed = 0.3f;
    /// <summary>
    /// Radius of the CheckForHits circle cast: a WeaponAsset's Range for weapons, 0.15 for
    /// everything else.
    /// </summary>
    ObscuredFloat hitRadius = 0.15f;
    [SerializeField]
    private GameObject enchantedParticle;

    /// <summary>
    /// Z rotations of the arm for each facing, 45 degrees apart, with top-right at 0 and going
    /// counter-clockwise.
    /// </summary>
    private Vector3 TOP = new Vector3(0f, 0f, 45f);
    private Vector3 BOTTOM = new Vector3(0f, 0f, 225f);
    private Vector3 LEFT = new Vector3(0f, 0f, 135f);
    private Vector3 RIGHT = new Vector3(0f, 0f, 315f);
    private Vector3 TOPLEFT = new Vector3(0f, 0f, 90f);
    private Vector3 TOPRIGHT = new Vector3(0f, 0f, 0f);
    private Vector3 BOTTOMLEFT = new Vector3(0f, 0f, 180f);
    private Vector3 BOTTOMRIGHT = new Vector3(0f, 0f, 270f);

    /// <summary>
    /// Punch offset for the swing animation, tilting the held sprite 75 degrees clockwise before it
    /// springs back.
    /// </summary>
    private Vector3 ATTACKROTATION = new Vector3(0f, 0f, -75f);
    private Vector3 RIGHTWEAPONSPOTADJ = new Vector3(0.35f, -0.45f, 0f);
    private Vector3 LEFTWEAPONSPOTADJ = new Vector3(-0.35f, 0.45f, 0f);

    /// <summary>
    /// Shared result buffer for CircleCastNonAlloc; any hits beyond 10 are dropped, and each cast
    /// overwrites what the last one stored.
    /// </summary>
    private RaycastHit2D[] hits = new RaycastHit2D[10];

    /// <summary>
    /// Layers the casts can see; CheckForHits then branches on each hit's own layer.
    /// </summary>
    public LayerMask enemyMask;

    Transform myTransform;
    /// <summary>
    /// Hotbar slot of the owner's held item; WeaponSync does not change it.
    /// </summary>
    InventorySlot myWeaponSlot;
    ObjectAsset weapon;

    /// <summary>
    /// Gate set when a swing starts and cleared by _CoolDown, so swings are at most one per
    /// coolDownSpeed seconds.
    /// </summary>
    bool coolingDown;

    GameController gc;
    PlayerMovement playerMovement;
    PlayerController player;
    /// <summary>
    /// Target rotation that copies of other players ease toward each frame; set by
    /// ChangeWeaponDirection.
    /// </summary>
    Quaternion syncRotation;

    /// <summary>
    /// Static, so every PlayerWeapon sees the same value; only the owning player's instance reads
    /// it in Update.
    /// </summary>
    public static bool ATTACKING = false;
    public static bool WEAPONLOCK;
    /// <summary>
    /// For the owner, ATTACKING as of the last frame, used to spot changes; for other players'
    /// copies, a flag set from outside that makes Update replay swings.
    /// </summary>
    public bool attacking;

    /// <summary>
    /// Sound of a durability tool used this frame; sent with SyncAttack and cleared at the end of
    /// each owner Update.
    /// </summary>
    Sfx attackActionSound;

    // Use this for initialization
    void Awake()
    {
        myTransform = transform;
        playerMovement = GetComponentInParent<PlayerMovement>();
        player = GetComponentInParent<PlayerController>();

        // Starts as a bare arm with no enchantment glow until a weapon is applied.
        sprite.sprite = armSprite;
        enchantedParticle.SetActive(false);
    }

    // Use this for initialization
    void Start()
    {
        gc = GameController.instance;

        // Only the owner's weapon follows hotbar changes; copies of other players get their item
        // through WeaponSync.
        if (player.Mine)
        {
            gc.hotkey.onWeaponChanged += OnWeaponChanged;
        }

        // Same hands defaults that WeaponChanged(null) applies.
        weaponSpot.localPosition = actionSpot.localPosition;
        hitRadius = 0.15f;
    }

    void OnDestroy()
    {
        // gc is assigned in Start, so if the object is destroyed before Start the unsubscribe is
        // skipped.
        if (gc != null)
        {
            gc.hotkey.onWeaponChanged -= OnWeaponChanged;
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Nothing moves or swings while the game is not in the playing state.
        if(gc.IsPlaying())
        {
            if (player.Mine)
            {
                // True only on frames where ATTACKING flips, so holding attack for ten frames
                // sends one true and, on release, one false.
                bool syncAttack = ATTACKING != attacking;

                if (ATTACKING)
                {
                    // Called every frame while held, but the coolingDown check inside lets only
                    // one swing through per cooldown.
                    Attack();
                    attacking = true;
                }
                else
                {
                    attacking = false;
                }

                if (syncAttack && gc.multiplayer.online)
                {
                    // Sends the attack state, any tool sound from this frame, and the weapon
                    // spot's world position.
                    player.SyncAttack(ATTACKING, attackActionSound, AdjustedWeaponSpot);
                }

                // Cleared so a tool sound is sent only with the frame it was played in.
                attackActionSound = Sfx.None;
            }
            else
            {
                if(attacking)
                {
                    // Replays swings for a copy while its attacking flag is set, with the same
                    // cooldown gate.
                    SyncAttacking();
                }

                // Copies ease toward the last synced facing every frame, so they settle even
                // without new direction calls.
                myTransform.rotation = Quaternion.Lerp(myTransform.rotation, syncRotation, WEAPONROTATESPEED);
            }
        }
    }

    public void OnWeaponChanged(InventorySlot weapon)
    {
        // Stored before WeaponChanged runs, because its enchantment check reads this slot.
        myWeaponSlot = weapon;

        if (weapon == null)
        {
            WeaponChanged(null);
        }
        else
        {
            WeaponChanged(myWeaponSlot.item);
        }
    }

    /// <summary>
    /// Applies an asset for a copy of another player; since myWeaponSlot is untouched, the particle
    /// is set separately through SyncParticle.
    /// </summary>
    public void WeaponSync(ObjectAsset asset)
    {
        WeaponChanged(asset);
    }

    private void WeaponChanged(ObjectAsset asset)
    {
        weapon = asset;
        // Clears any flip on the held sprite; ChangeWeaponDirection sets it again for weapons and
        // tools.
        ResetRotation();

        if (weapon == null)
        {
            sprite.sprite = armSprite;
            coolDownSpeed = handsCoolDownSpeed;
            weaponSpot.localPosition = actionSpot.localPosition;
            hitRadius = 0.15f;

            enchantedParticle.gameObject.SetActive(false);
        }
        else
        {
            if (weapon.Weapon)
            {
                // Weapons sit at z 3 on the sprite transform and take their collider offset and
                // hit range from the WeaponAsset.
                weaponSpriteTransform.localPosition = new Vector3(0f, 0f, 3f);
                sprite.sprite = weapon.sprite;
                ChangeWeaponDirection(playerMovement.FaceDirection);
                weaponSpot.localPosition = ((WeaponAsset)weapon).colliderOffset;
                hitRadius = ((WeaponAsset)weapon).Range;

                // The glow follows the slot's enchantment only when a slot with an item is known;
                // otherwise it keeps its last state.
                if (myWeaponSlot != null && myWeaponSlot.item != null)
                {
                    if (myWeaponSlot.WeaponEnchantmentProperty != ItemProperty.Empty)
                    {
                        enchantedParticle.gameObject.SetActive(true);
                    }
                    else
                    {
                        enchantedParticle.gameObject.SetActive(false);
                    }
                }

            }
            else if (weapon.Tool)
            {
                enchantedParticle.gameObject.SetActive(false);

                // Tools use a sprite position from their own asset but keep the default 0.15 hit
                // radius.
                weaponSpriteTransform.localPosition = ((ItemAsset)weapon).spriteTransformPosition;
                sprite.sprite = weapon.sprite;
                ChangeWeaponDirection(playerMovement.FaceDirection);
                weaponSpot.localPosition = ((ToolAsset)weapon).colliderOffset;
                hitRadius = 0.15f;
            }
            else
            {
                enchantedParticle.gameObject.SetActive(false);

                // Any other item is shown as the bare arm, with the hit spot at the action spot.
                weaponSpriteTransform.localPosition = Vector2.zero;
                sprite.sprite = armSprite;
                weaponSpot.localPosition = actionSpot.localPosition;
                hitRadius = 0.15f;
            }

            // Every non-null asset, whatever its kind, takes its own UseCoolDown.
            coolDownSpeed = weapon.UseCoolDown;
        }

        // Cooldowns above 0.5 s get a fixed 0.3 s swing; shorter ones get a swing 0.05 s shorter
        // than the cooldown. For example, hands at 0.35 give 0.3, a cooldown of 0.4 gives 0.35,
        // and 1.0 gives 0.3.
        if(coolDownSpeed > 0.5f)
        {
            swingSpeed = 0.3f;
        }
        else
        {
            swingSpeed = coolDownSpeed - 0.05f;
        }
    }

    /// <summary>
    /// 0 turns the enchantment glow off and any other value turns it on.
    /// </summary>
    public void SyncParticle(int i)
    {
        if (i == 0)
        {
            enchantedParticle.SetActive(false);
        }
        else
        {
            enchantedParticle.SetActive(true);
        }
    }

    private void ResetRotation()
    {
        weaponSpriteTransform.localRotation = Quaternion.Euler(Vector3.zero);
    }

    /// <summary>
    /// Clamps each axis on its own to [-0.05, 0.05]; for example, (0.2, -0.01) becomes (0.05,
    /// -0.01).
    /// </summary>
    public void UpdatePosition(Vector2 pos)
    {
        if (pos.x > WEAPONRANGE) { pos.x = WEAPONRANGE; }
        else if (pos.x < -WEAPONRANGE) { pos.x = -WEAPONRANGE; }

        if (pos.y > WEAPONRANGE) { pos.y = WEAPONRANGE; }
        else if (pos.y < -WEAPONRANGE) { pos.y = -WEAPONRANGE; }

        myTransform.localPosition = pos;
    }

    /// <summary>
    /// True for the three right-hand facings, set by ChangeWeaponDirection.
    /// </summary>
    bool right;

    /// <summary>
    /// Each facing stores its target in syncRotation and moves the current rotation one lerp step
    /// toward it. Left, up and the left diagonals flip the held sprite with Y 180 and Z 90, and the
    /// right-hand facings reset it to identity.
    /// </summary>
    public void ChangeWeaponDirection(FaceDirection direction)
    {
        if(direction == FaceDirection.Up)
        {
            weaponSpriteTransform.localRotation = Quaternion.Euler(0f, 180f, 90f);
            syncRotation = Quaternion.Euler(TOP);

            myTransform.rotation = Quaternion.Lerp(myTransform.rotation, Quaternion.Euler(TOP), WEAPONROTATESPEED);

            right = false;
        }
        else if(direction == FaceDirection.Down)
        {
            // Down leaves the sprite's local rotation as it was, so it keeps whatever flip the
            // previous facing or ResetRotation left.
            syncRotation = Quaternion.Euler(BOTTOM);
            myTransform.rotation = Quaternion.Lerp(myTransform.rotation, Quaternion.Euler(BOTTOM), WEAPONROTATESPEED);

            right = false;
        }
        else if(direction == FaceDirection.Left)
        {
            weaponSpriteTransform.localRotation = Quaternion.Euler(0f, 180f, 90f);
            syncRotation = Quaternion.Euler(LEFT);
            myTransform.rotation = Quaternion.Lerp(myTransform.rotation, Quaternion.Euler(LEFT), WEAPONROTATESPEED);

            right = false;
        }
        else if(direction == FaceDirection.Right)
        {
            weaponSpriteTransform.localRotation = Quaternion.Euler(0f, 0f, 0f);
            syncRotation = Quaternion.Euler(RIGHT);
            myTransform.rotation = Quaternion.Lerp(myTransform.rotation, Quaternion.Euler(RIGHT), WEAPONROTATESPEED);

            right = true;
        }
        else if(direction == FaceDirection.TopLeft)
        {
            weaponSpriteTransform.localRotation = Quaternion.Euler(0f, 180f, 90f);
            syncRotation = Quaternion.Euler(TOPLEFT);
            myTransform.rotation = Quaternion.Lerp(myTransform.rotation, Quaternion.Euler(TOPLEFT), WEAPONROTATESPEED);
            
            right = false;
        }
        else if(direction == FaceDirection.TopRight)
        {
            weaponSpriteTransform.localRotation = Quaternion.Euler(0f, 0f, 0f);
            syncRotation = Quaternion.Euler(TOPRIGHT);
            myTransform.rotation = Quaternion.Lerp(myTransform.rotation, Quaternion.Euler(TOPRIGHT), WEAPONROTATESPEED);

            right = true;
        }
        else if(direction == FaceDirection.BottomLeft)
        {
            weaponSpriteTransform.localRotation = Quaternion.Euler(0f, 180f, 90f);
            syncRotation = Quaternion.Euler(BOTTOMLEFT);
            myTransform.rotation = Quaternion.Lerp(myTransform.rotation, Quaternion.Euler(BOTTOMLEFT), WEAPONROTATESPEED);

            right = false;
        }
        else if(direction == FaceDirection.BottomRight)
        {
            weaponSpriteTransform.localRotation = Quaternion.Euler(0f, 0f, 0f);
            syncRotation = Quaternion.Euler(BOTTOMRIGHT);
            myTransform.rotation = Quaternion.Lerp(myTransform.rotation, Quaternion.Euler(BOTTOMRIGHT), WEAPONROTATESPEED);

            right = true;
        }
    }

    public void Use()
    {
    }
    
    /// <summary>
    /// Mirrors Attack's swing for another player's copy: the sound plays only if
    /// player.CanHearSound, and the punch uses 10 vibrato against Attack's 2, with no hit or item
    /// logic.
    /// </summary>
    public void SyncAttacking()
    {
        if(!coolingDown)
        {
            coolingDown = true;

            if(player.CanHearSound)
            {
                gc.sound.PlaySfx(Sfx.swordSwing);
            }

            actualWeaponSpriteTransform.DOPunchRotation(ATTACKROTATION, swingSpeed, 10, 1f);
            Timing.RunCoroutine(_CoolDown());
        }
    }

    public void Attack()
    {
        if (!coolingDown)
        {
            coolingDown = true;

            gc.sound.PlaySfx(Sfx.swordSwing);
            // Checked up front because a water bucket skips the hit check entirely.
            bool waterBucket = weapon != null && weapon.Tool && ((ToolAsset)weapon).WaterBucket;

            // Using a mount item while mounted takes priority over hitting or any other use.
            if(player.mounted && weapon != null && weapon.Mount)
            {
                // dismount horse
                player.Mount(weapon);
            }
            else
            {
                // Short-circuit: with a water bucket, CheckForHits never runs; otherwise the
                // item's own use runs only when the cast handled nothing.
                if (waterBucket || !CheckForHits())
                {
                    if (weapon != null)
                    {
                        bool consumeItem = false;
                        bool playedSound = false;
                        // Only tools report their sound to the sync in Update.
                        bool useDurability = weapon.Tool;
                        Sfx activateSound = weapon.useSound;

                        // The `is` check keeps the WeaponAsset cast from throwing on other item
                        // kinds.
                        if (weapon is WeaponAsset && WeaponAsset.UseArrow)
                        {
                            // UseArrow is called first and returns null when no arrow is
                            // available.
                            AmmoAsset ammo = GameController.instance.equipment.UseArrow();

                            if (ammo != null)
                            {
                                // The enchant value of the hotbar weapon slot is added to the
                                // missile's power.
                                FireMissile(ammo, gc.hotkey.WeaponSlot.EnchantValue);

                                consumeItem = true;
                                playedSound = true;
                            }
                            else
                            {
                                // With no arrow, consumeItem stays false, so the stairs check
                                // below still runs.
                                GameController.instance.hud.ui_Message.Show(Translations.kEquipArrow, true);
                            }
                        }
                        else if(weapon is WeaponAsset && WeaponAsset.UseMagicAmmo)
                        {
                            FireMissile(WeaponAsset.staffAmmo, gc.hotkey.WeaponSlot.EnchantValue);

                            consumeItem = true;
                            playedSound = true;
                        }
                        else if (weapon.Placeable)
                        {
                            // Success depends on PlaceItem's permission checks and whether the map
                            // accepted the placement.
                            consumeItem = PlaceItem();
                        }
                        else if (weapon.Tool && ((ToolAsset)weapon).Hoe)
                        {
                            consumeItem = Till();
                            playedSound = true;
                        }
                        else if (weapon.Tool && ((ToolAsset)weapon).Pickaxe)
                        {
                            consumeItem = Pickaxe();
                            playedSound = true;
                        }
                        else if (weapon.Tool && ((ToolAsset)weapon).Axe)
                        {
                            consumeItem = Axe();
                            playedSound = true;
                        }
                        else if (weapon.Tool && ((ToolAsset)weapon).Shovel)
                        {
                            consumeItem = Dig();
                            playedSound = true;
                        }
                        else if (weapon.Tool && ((ToolAsset)weapon).FishingRod)
                        {
                            consumeItem = Fish();
                            playedSound = true;
                        }
                        else if (waterBucket)
                        {
                            consumeItem = Water();
                            playedSound = true;
                        }
                        else if (weapon.Consumerable)
                        {
                            // Consumables, buckets, mounts and summoners leave consumeItem false,
                            // so for any of these that is not food the stairs check still runs.
                            player.UseItem(myWeaponSlot);
                        }
                        else if (weapon.Bucket)
                        {
                            FillBucket();
                        }
                        else if (weapon.Mount)
                        {
                            // mount horse
                            player.Mount(weapon);
                        }
                        else if(weapon is SummonerAsset)
                        {
                            player.SpawnPet(weapon.Asset<SummonerAsset>().toSummon);
                        }
                        else
                        {
                            // Items with no other use fall through to stairs and tile interaction.
                            consumeItem = InteractWithTileMapObject();
                        }

                        // consumeItem marks a successful action: it plays the item's use sound,
                        // costs one durability for the sound-playing actions, and hands the sound
                        // to the sync for tools.
                        if (consumeItem)
                        {
                            gc.sound.PlaySfx(activateSound);

                            if(playedSound)
                            {
                                myWeaponSlot.DecreaseLife();
                            }

                            if(useDurability)
                            {
                                attackActionSound = activateSound;
                            }
                        }
                        else
                        {
                            // weapon is never null inside this branch, so this reduces to "not
                            // food".
                            if (weapon == null || !weapon.Food)
                            {
                                CheckIfStairs();
                            }
                        }
                    }
                    else
                    {
                        // Empty hands that hit nothing try stairs and then the tile under the
                        // action spot.
                        InteractWithTileMapObject();
                    }
                }
            }
            // The swing animation and cooldown run whatever happened above, including mounting or
            // a miss.
            actualWeaponSpriteTransform.DOPunchRotation(ATTACKROTATION, swingSpeed, 2, 1f);
            Timing.RunCoroutine(_CoolDown());
        }
    }

    /// <summary>
    /// Plain cast of weapon: null gives null, and a non-weapon asset throws InvalidCastException.
    /// </summary>
    private WeaponAsset WeaponAsset
    {
        get
        {
            return (WeaponAsset)weapon;
        }
    }

    /// <summary>
    /// Takes a pooled instance keyed by ammo id and launches it from the arm pivot toward the
    /// action spot with power plus enchant. The same values are sent to the room when in one.
    /// </summary>
    private void FireMissile(AmmoAsset ammo, int enchantValue)
    {
        GameObject arrow = FastPoolManager.GetPool(ammo.id, ammo.prefab).FastInstantiate(null);
        Vector2 shootDir = (actionSpot.position - myTransform.position).normalized;
        Ammo arrowScript = arrow.GetComponent<Ammo>();

        arrowScript.Launch(player.gameObject, myTransform.position, shootDir, player.CurrentFloor, WeaponAsset.Power + enchantValue);

        if(GameController.instance.multiplayer.inRoom)
        {
            player.SyncFireMissle(shootDir, player.CurrentFloor, WeaponAsset.Power + enchantValue, ammo.id);
        }
    }

    /// <summary>
    /// Cap above which CheckForHits reports damage through FController.Instance.DamageHack; the
    /// damage is still applied.
    /// </summary>
    private int DamageValidation
    {
        get
        {
            return 500;
        }
    }

    /// <summary>
    /// Circle-casts with hitRadius from the weapon spot, travelling 0.05 down, and handles each hit
    /// by its layer; hits without an Objects component are skipped. Enemies are always handled, but
    /// the first attackable object sets triggerSet, after which later items, NPCs, attackable
    /// objects and players are ignored. Returns true if anything was handled.
    /// </summary>
    private bool CheckForHits()
    {
        bool hit = false;
        Objects objects;
        int numhits = Physics2D.CircleCastNonAlloc(AdjustedWeaponSpot, hitRadius, Vector2.down, hits, WEAPONRANGE, enemyMask);

        if (numhits > 0)
        {
            bool triggerSet = false;

            for (int i = 0; i < numhits; i++)
            {
                objects = hits[i].transform.GetComponent<Objects>();

                if (objects == null) { continue; }

                try
                {
                    int layer = hits[i].transform.gameObject.layer;

                    if (layer == Definitions.kEnemyLayer)
                    {
                        if(IsUsingWeapon)
                        {
                            try
                            {
                                // Damage is read from the hotbar's equipped item rather than from
                                // weapon; a failed cast is rethrown with that item's id.
                                int damage = ((WeaponAsset)gc.hotkey.EquippedItem).AttackDamage(gc.hotkey.WeaponSlot.EnchantValue);

                                if(damage > DamageValidation)
                                {
                                    FController.Instance.DamageHack();
                                }

                                objects.TakeDamage(damage, player, ((WeaponAsset)gc.hotkey.EquippedItem).KnockBack, gc.hotkey.WeaponSlot.MagicWeapon);
                                AddStatusEffectIfAny(objects);

                                hit = true;
                                // Durability drops once per enemy hit, so one swing through three
                                // enemies costs three.
                                gc.hotkey.WeaponSlot.DecreaseLife();
                            }
                            catch (System.InvalidCastException)
                            {
                                throw new System.InvalidCastException("IsUsingWeapon: invalid cast object id: " + gc.hotkey.EquippedItem.id);
                            }
                        }
                        else if(IsUsingTool)
                        {
                            try
                            {
                                int damage = ((ToolAsset)gc.hotkey.EquippedItem).AttackDamage();

                                if (damage > DamageValidation)
                                {
                                    FController.Instance.DamageHack();
                                }

                                // Tools deal damage without knockback or magic and cost no
                                // durability here.
                                objects.TakeDamage(damage, player, false, false);
                                hit = true;
                            }
                            catch (System.InvalidCastException)
                            {
                                throw new System.InvalidCastException("IsUsingTool: invalid cast object id: " + gc.hotkey.EquippedItem.id);
                            }
                        }
                        else if(weapon == null)
                        {
                            objects.TakeDamage(Definitions.kHandsDamage, player, false, false);
                            hit = true;
                        }
                        else
                        {
                            // Non-weapon, non-tool items interact with the enemy instead of
                            // damaging it.
                            objects.Interact(weapon);
                            hit = true;
                        }
                    }
                    else if (!triggerSet && layer == Definitions.kItemLayer)
                    {
                        objects.Interact();
                        hit = true;
                    }
                    else if (!triggerSet && layer == Definitions.kAttackableObjectLayer)
                    {
                        objects.Interact(gc.hotkey.EquippedItem);
                        hit = true;
                        // Stops any further non-enemy hits from being handled during this swing.
                        triggerSet = true;
                    }
                    else if(!triggerSet && layer == Definitions.kNPCLayer)
                    {
                        objects.Interact(gc.hotkey.EquippedItem);
                        hit = true;
                    }
                    else if(!triggerSet && layer == Definitions.kPlayerLayer && objects != player)
                    {
                        // Players can be damaged only in PVP or an arena battle, and only with a
                        // weapon.
                        if(gc.multiplayer.PVP || gc.pvpArenaController.BattleMode)
                        {
                            if(IsUsingWeapon)
                            {
                                try
                                {
                                    // A PVP enchantment changes the damage calculation and
                                    // suppresses the status-effect roll.
                                    bool pvpEnchanted = gc.hotkey.WeaponSlot.WeaponEnchantmentProperty == ItemProperty.PVPEnchanted;

                                    objects.TakeDamage(((WeaponAsset)gc.hotkey.EquippedItem).AttackDamage(gc.hotkey.WeaponSlot.EnchantValue, pvpEnchanted), player, ((WeaponAsset)gc.hotkey.EquippedItem).KnockBack, gc.hotkey.WeaponSlot.MagicWeapon);

                                    if(!pvpEnchanted)
                                    {
                                        AddStatusEffectIfAny(objects);
                                    }

                                    hit = true;
                                    gc.hotkey.WeaponSlot.DecreaseLife();
                                }
                                catch (System.InvalidCastException)
                                {
                                    throw new System.InvalidCastException("PVP: invalid cast object id: " + gc.hotkey.EquippedItem.id);
                                }
                            }
                        }
                    }
                }
                catch (UnityEngine.UnassignedReferenceException)
                {
                    // A target destroyed mid-loop is logged, and the loop goes on to the next hit.
                    Debug.Log("unit dead, check for hits failed");
                }
            }
        }

        return hit;
    }

    /// <summary>
    /// Makes one random roll in [0, 1], which succeeds when it is at or below
    /// Definitions.kWeaponStatusEffectPerc. The slot's enchantment then picks the effect; other
    /// properties such as PVPEnchanted roll but add nothing.
    /// </summary>
    private void AddStatusEffectIfAny(Objects objs)
    {
        ItemProperty enchant = gc.hotkey.WeaponSlot.WeaponEnchantmentProperty;
        float rand;

        if (enchant != ItemProperty.Empty && ((rand = UnityEngine.Random.Range(0f, 1f)) <= Definitions.kWeaponStatusEffectPerc))
        {

            if (enchant == ItemProperty.FireEnchanted)
            {
                objs.AddStatusEffect(StatusEffect.Burning, Definitions.BurningDuration, Definitions.BurningDamage);
            }
            else if (enchant == ItemProperty.PoisonEnchanted)
            {
                objs.AddStatusEffect(StatusEffect.Poison, Definitions.PoisonDuration, Definitions.PoisonDamage);
            }
            else if (enchant == ItemProperty.BleedEnchanted)
            {
                objs.AddStatusEffect(StatusEffect.Bleeding, Definitions.BleedDuration, Definitions.BleedDamage);
            }
            else if(enchant  == ItemProperty.IceEnchanted)
            {
                objs.AddStatusEffect(StatusEffect.IceSlow, Definitions.IceDuration, Definitions.IceSlow);
            }
        }
    }

    /// <summary>
    /// Casts with a fixed 0.15 radius from the arm pivot rather than the weapon spot. The first
    /// attackable-object collider decides the result through UseStairs; a NullReferenceException,
    /// such as a collider without Objects, is swallowed and gives false.
    /// </summary>
    private bool CheckIfStairs()
    {
        bool hit = false;

        try
        {
            int numhits = Physics2D.CircleCastNonAlloc(myTransform.position, 0.15f, Vector2.down, hits, WEAPONRANGE, enemyMask);

            if (numhits > 0)
            {
                for (int i = 0; i < numhits; i++)
                {
                    if (hits[i].collider.gameObject.layer == Definitions.kAttackableObjectLayer)
                    {
                        return hits[i].collider.GetComponent<Objects>().UseStairs();
                    }
                }
            }
        }
        catch(System.NullReferenceException)
        {
        }

        return hit;
    }

    /// <summary>
    /// Stairs take precedence over the tile at the adjusted action spot.
    /// </summary>
    private bool InteractWithTileMapObject()
    {
        if(CheckIfStairs())
        {
            return true;
        }

        if (gc.map.InteractWithTile(AdjustedActionSpot))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Plants at the adjusted action spot and spends one item from the equipped slot only if the
    /// map accepted the seed.
    /// </summary>
    private bool PlantSeed()
    {
        if (gc.map.PlantSeed(AdjustedActionSpot, (PlantAsset)weapon))
        {
            gc.hotkey.UseEquippedSlot();
            return true;
        }

        return false;
    }
    
    private bool PlaceTile()
    {
        // Tiles with a toRevert asset swap the held item for it instead of spending one.
        if (gc.map.FillTile(AdjustedActionSpot, ((TileAsset)weapon).fillType))
        {
            if(weapon.Asset<TileAsset>().toRevert != null)
            {
                gc.hotkey.ReplaceItem(weapon.Asset<TileAsset>().toRevert);
            }
            else
            {
                gc.hotkey.UseEquippedSlot();
            }
            return true;
        }

        return false;
    }

    private bool PlaceWallTile()
    {
        // Wall tiles play their use sound here and spend one item from the equipped slot when
        // placed.
        if (gc.map.PlaceWallTile(AdjustedActionSpot, ((WallTileAsset)weapon).fillType))
        {
            gc.sound.PlaySfx(weapon.useSound);
            gc.hotkey.UseEquippedSlot();

            return true;
        }

        return false;
    }
    

    private bool PlaceObject()
    {
        // Places any other placeable at the adjusted action spot, playing its sound and spending
        // one item from the equipped slot on success.
        if (gc.map.PlaceObject(AdjustedActionSpot, weapon))
        {
            gc.sound.PlaySfx(weapon.useSound);
            gc.hotkey.UseEquippedSlot();

            return true;
        }

        return false;
    }

    private bool PlaceItem()
    {
        // Restrictions apply only to non-master clients in a room: a minimum level first, then,
        // under a build lock or the hacker flag, building only in their own world.
        if(gc.multiplayer.inRoom && !gc.multiplayer.IsMaster)
        {
            if(!gc.level.MinPlaceLevel)
            {
                gc.hud.ui_Message.Show(Translations.kMinPlaceLevel, true);
                return false;
            }

            if(FController.Instance.AnyHacker || (bool)GameController.instance.multiplayer.buildLock)
            {
                if(!GameController.instance.multiplayer.MyWorld)
                {
                    gc.hud.ui_Message.Show(Translations.kCantDoThat, true);
                    return false;
                }
            }
        }

        // After each placement attempt, successful or not, a quick save runs when the world is not
        // the player's own.
        if (weapon.Tile)
        {
            bool result = PlaceTile();

            if(!gc.multiplayer.MyWorld)
            {
                gc.QuickSave(false, false, false);
            }

            return result;
        }
        else if (weapon.WallTile)
        {
            bool result = PlaceWallTile();

            if (!gc.multiplayer.MyWorld)
            {
                gc.QuickSave(false, false, false);
            }

            return result;
        }
        else if(weapon.Seed)
        {
            bool result = PlantSeed();

            if (!gc.multiplayer.MyWorld)
            {
                gc.QuickSave(false, false, false);
            }
            else
            {
            }

            return result;
        }
        else
        {
            bool result = PlaceObject();

            if (!gc.multiplayer.MyWorld)
            {
                gc.QuickSave(false, false, false);
            }

            return result;
        }
    }

    private bool Dig()
    {
        // Blocked only when the world is not the player's own and no host player is present.
        if(!gc.multiplayer.MyWorld && gc.multiplayer.hostPlayer == null)
        {
            GameController.instance.hud.ui_Message.Show(Translations.kCantDoThat, true);
            return false;
        }

        // DigTileTo returns -1 for failure; every other value, including -2, counts as success.
        int result = gc.map.DigTileTo(AdjustedActionSpot, ((ToolAsset)weapon).Power);

        if(result != -1)
        {
            if(result == -2)
            {
                return true;
            }

            return true;
        }
        
        return false;
    }

    private bool Till()
    {
        if (!gc.multiplayer.MyWorld && gc.multiplayer.hostPlayer == null)
        {
            GameController.instance.hud.ui_Message.Show(Translations.kCantDoThat, true);
            return false;
        }

        // Same map call as Dig with two extra flags, true and false.
        int result = gc.map.DigTileTo(AdjustedActionSpot, ((ToolAsset)weapon).Power, true, false);

        if (result != -1)
        {
            if (result == -2)
            {
                return true;
            }

            return true;
        }

        return false;
    }

    private bool Pickaxe()
    {
        if (!gc.multiplayer.MyWorld && gc.multiplayer.hostPlayer == null)
        {
            GameController.instance.hud.ui_Message.Show(Translations.kCantDoThat, true);
            return false;
        }

        // Success other than -2 also grants 1 Harvesting experience.
        int result = gc.map.ToolTheTile(AdjustedActionSpot, ((ToolAsset)weapon).Power);

        if (result != -1)
        {
            if (result == -2)
            {
                return true;
            }

            gc.level.GainExp(LevelSkills.Harvesting, 1);
            return true;
        }

        return false;
    }

    private bool Axe()
    {
        if (!gc.multiplayer.MyWorld && gc.multiplayer.hostPlayer == null)
        {
            GameController.instance.hud.ui_Message.Show(Translations.kCantDoThat, true);
            return false;
        }

        // ToolTheTile with flags false and true; -1 fails and any other result succeeds without
        // experience.
        int result = gc.map.ToolTheTile(AdjustedActionSpot, ((ToolAsset)weapon).Power, false, true);

        if (result != -1)
        {
            if (result == -2)
            {
                return true;
            }

            return true;
        }

        return false;
    }

    private bool Fish()
    {
        if (!gc.multiplayer.MyWorld && gc.multiplayer.hostPlayer == null)
        {
            GameController.instance.hud.ui_Message.Show(Translations.kCantDoThat, true);
            return false;
        }

        // The rod casts only when ItemLife is 0 or above 1; with exactly 1 it returns true without
        // fishing, and Attack still spends durability.
        if (myWeaponSlot.ItemLife == 0 || myWeaponSlot.ItemLife > 1)
        {
            int result = gc.map.FishAtTile(AdjustedActionSpot, ((ToolAsset)weapon).Power);

            // -1 means no fishing here; 0 starts fishing with no resource, and any other value is
            // an index into resourceAssetList.
            if(result == -1)
            {
                return false;
            }
            
            if(result == 0)
            {
                GameController.instance.fishing.BeginFishing(null, actionSpot.position);
            }
            else
            {
                ResourceAsset resource = gc.world.resourceAssetList.Item(result);
                GameController.instance.fishing.BeginFishing(resource, actionSpot.position);
            }
        }

        return true;
    }

    /// <summary>
    /// Always returns true, so the bucket counts as used even when WaterTheTile reports failure; it
    /// also spawns the item's damaged effect.
    /// </summary>
    private bool Water()
    {
        bool result = gc.map.WaterTheTile(AdjustedActionSpot);

        DamagedEffect();

        return true;
    }

    private bool FillBucket()
    {
        // -1 fails, 1 swaps in the water-filled bucket, and any other result the swamp-filled one;
        // Attack does not read this return value.
        int result = gc.map.FillWaterBucket(AdjustedActionSpot);

        if (result != -1)
        {
            if (result == 1)
            {
                gc.hotkey.ReplaceItem(weapon.Asset<WaterBucketAsset>().waterFilled);
            }
            else
            {
                gc.hotkey.ReplaceItem(weapon.Asset<WaterBucketAsset>().swampFilled);
            }

            return true;
        }

        return false;
    }

    /// <summary>
    /// Adds 0.5 to each axis of the action spot; for example, (3.2, 7.9) becomes (3.7, 8.4). Every
    /// map call here takes this point.
    /// </summary>
    private Vector2 AdjustedActionSpot
    {
        get
        {
            Vector2 actSpot = actionSpot.position;

            actSpot.x += 0.5f;
            actSpot.y += 0.5f;

            return actSpot;
        }
    }

    /// <summary>
    /// World position of the weapon spot, used as the hit-cast centre and sent with SyncAttack.
    /// </summary>
    private Vector3 AdjustedWeaponSpot
    {
        get
        {
            return weaponSpot.position;
        }
    }

    /// <summary>
    /// The same half-unit offset, applied to the arm's own pivot.
    /// </summary>
    private Vector2 AdjustedMyPosition
    {
        get
        {
            Vector2 pos = myTransform.position;
            pos.x += 0.5f;
            pos.y += 0.5f;

            return pos;
        }
    }

    /// <summary>
    /// MEC coroutine that waits coolDownSpeed seconds, read when it starts, then reopens the swing
    /// gate; a weapon change mid-wait does not shorten it.
    /// </summary>
    IEnumerator<float> _CoolDown()
    {
        yield return Timing.WaitForSeconds(coolDownSpeed);

        coolingDown = false;
    }

    private int CalculateDamage()
    {
        return WeaponAsset.AttackDamage();
    }

    private bool IsUsingWeapon
    {
        get
        {
            // True only for a non-null asset flagged as a weapon; CheckForHits tests this before
            // IsUsingTool.
            return weapon != null && weapon.Weapon;
        }
    }
    private bool IsUsingTool
    {
        get
        {
            return weapon != null && weapon.Tool;
        }
    }

    /// <summary>
    /// Only ids above 10000 spawn a pooled effect at the action spot.
    /// </summary>
    protected void DamagedEffect()
    {
        if (weapon.damagedEffect > 10000)
        {
            GameObject effect = FastPoolManager.GetPool((int)weapon.damagedEffect).FastInstantiate(actionSpot.position, Quaternion.identity);
        }
    }
}

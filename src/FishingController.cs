/*
 * Runs the tilt-controlled fishing minigame. BeginFishing stores the spot and resource, picks a
 * random target position and speed, and starts two tagged coroutines. One moves the ball from the
 * accelerometer and tracks a distance that shrinks while Hit reports true and grows otherwise. The
 * other re-randomizes the target and speed every 5 to 8 seconds. Reaching distance 0 calls Fished
 * to drop items and grant experience; reaching 100, leaving play or moving the player ends the
 * session.
 */
using UnityEngine;
using System.Collections;
using MovementEffects;
using System.Collections.Generic;

public class FishingController : MonoBehaviour
{
    /// <summary>
    /// Shared by both coroutines so that a single KillCoroutines call stops them together.
    /// </summary>
    const string m_FishingTag = "fishingroutine";
    public Transform ball;
    public Transform target;
    bool running;
    [SerializeField]
    ResourceAsset noFishWater;
    [SerializeField]
    float hitRate;
    [SerializeField]
    float missRate;

    public delegate void OnSpeedChanged(Vector2 position);
    public event OnSpeedChanged onSpeedChanged;

    Vector2 fishSpot;
    /// <summary>
    /// Ball clamp limits, matching the ±2.5 range used for target positions.
    /// </summary>
    Vector2 leftBound = new Vector2(-2.5F, 0F);
    Vector2 rightBound = new Vector2(2.5F, 0F);
    float speed = 1F;
    float extra = 0F;
    bool hit;
    ResourceAsset resource;

    float HitRate
    {
        get
        {
            return hitRate;
        }
    }

    float MissRate
    {
        get
        {
            return missRate;
        }
    }

    public bool Fishing
    {
        get
        {
            return running;
        }
    }

    void Start()
    {
        PlayerMovement.onMoved += PlayerMovement_onMoved;
    }

    private void PlayerMovement_onMoved()
    {
        EndFishing();
    }

    public void BeginFishing(ResourceAsset asset, Vector2 position)
    {
        if (!running)
        {
            MyAnalytics.LogEvent("Fishing", "Fishing");
            fishSpot = position;
            resource = asset;


            RandomizePosition();
            GameController.instance.hud.ui_Fishing.BeginFishing(HitRate, MissRate);
            hit = false;
            running = true;
            // Kills any earlier pair first so that only one pair of coroutines runs.
            Timing.KillCoroutines(m_FishingTag);
            Timing.RunCoroutine(_BeginFishing(), m_FishingTag);
            Timing.RunCoroutine(_RandomSpeed(), m_FishingTag);
        }
        else
        {
            // Calling BeginFishing while already fishing ends the session with a got-away message
            // rather than restarting it.
            GameController.instance.hud.ui_Message.Show(Translations.kFishGotAway, true);
            EndFishing();
        }
    }

    void Fished()
    {
        if (resource != null)
        {
            // A rod put away during the minigame gives no extra catches or XP.
            FishingRodAsset rod = (GameController.instance.hotkey.EquippedItem as FishingRodAsset);
            resource.DropItems(fishSpot, rod != null ? rod.ExtraCatches : 0, false);

            // Experience is 15 plus the rod's ExtraXP; for example, a rod with 5 gives 20.
            GameController.instance.level.GainExp(LevelSkills.TreasureHunting, 15 + (rod != null ? rod.ExtraXP : 0));
        }
        else if (noFishWater.DropItems(fishSpot) == false)
        {
            GameController.instance.hud.ui_Message.Show(Translations.kFishedNothing, true);

            GameController.instance.level.GainExp(LevelSkills.TreasureHunting, 5);
        }
        // Saves after every outcome, including an empty catch.
        GameController.instance.QuickSave();
    }

    public void EndFishing()
    {
        running = false;
        GameController.instance.sound.StopSfx(Sfx.fishingReel);
        GameController.instance.hud.ui_Fishing.EndFishing();
        Timing.KillCoroutines(m_FishingTag);
    }

    public void Hit(bool hit)
    {
        if (running)
        {
            this.hit = hit;
            GameController.instance.hud.ui_Fishing.Hit(hit);
            if (hit)
                GameController.instance.sound.PlaySfx(Sfx.fishingReel);
            else
                GameController.instance.sound.StopSfx(Sfx.fishingReel);
        }
    }

    IEnumerator<float> _RandomSpeed()
    {
        while (running)
        {
            // The integer overload of Random.Range excludes the maximum, so the wait is 5 to 8
            // seconds.
            yield return Timing.WaitForSeconds(Random.Range(5, 9));
            RandomizePosition();
        }
    }

    void RandomizePosition()
    {
        // Picks a new speed multiplier and drift bias; the bias is added to tilt, so a level
        // device still moves the ball.
        speed = Random.Range(.75F, 1.4F);
        extra = Random.Range(-0.25F, 0.25F);
        target.localPosition = RandomPosition();
        if (onSpeedChanged != null)
            onSpeedChanged(target.localPosition);
    }

    IEnumerator<float> _BeginFishing()
    {
        // The integer Random.Range gives a starting distance of 30 to 64; the catch fails at 100
        // and succeeds at 0.
        float distance = Random.Range(30, 65);
        while (running && distance < 100F && GameController.instance.IsPlaying())
        {
            // Tilt plus drift, scaled by speed, moves the ball each frame without deltaTime, and
            // the result is then clamped to ±2.5.
            float position = (Input.acceleration.x + extra) * speed;
            ball.Translate(position, 0, 0);
            if (ball.localPosition.x >= rightBound.x)
                ball.localPosition = rightBound;
            if (ball.localPosition.x <= leftBound.x)
                ball.localPosition = leftBound;

            // For example, HitRate 20 lowers distance by 20 per second of steady hits, so starting
            // from 45 the catch lands after 2.25 seconds.
            if (hit)
                distance -= Time.deltaTime * HitRate;
            else
                distance += Time.deltaTime * MissRate;

            GameController.instance.hud.ui_Fishing.BallPosition(ball.localPosition.x);

            GameController.instance.hud.ui_Fishing.Distance(distance);

            if (distance <= 0F)
            {
                Fished();
                EndFishing();
                yield break;
            }

            yield return 0F;
        }
        // Reached when distance hits 100, when running was cleared, or when play stopped;
        // EndFishing may already have run.
        GameController.instance.hud.ui_Message.Show(Translations.kFishGotAway, true);
        EndFishing();
    }

    Vector2 RandomPosition()
    {
        return new Vector2(Random.Range(-2.5F, 2.5F), 0);
    }
}

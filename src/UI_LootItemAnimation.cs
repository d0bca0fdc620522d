/*
 * Plays a pooled pickup effect. The icon starts at a world point's screen position, fades to half
 * opacity and jumps to a slot, then returns itself to its pool.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class UI_LootItemAnimation : MonoBehaviour
{
    public Image image;
    public Transform myTransform;
    public int poolId = 30001;

    public void LootItem(Sprite sprite, Vector2 from, Vector2 toSlot)
    {
        image.sprite = sprite;
        image.color = Color.white;
        myTransform.position = Camera.main.WorldToScreenPoint(from);
        image.DOFade(0.5f, 0.45f);
        // Remove runs when the 0.55 second jump finishes.
        myTransform.DOJump(toSlot, 100f, 1, 0.55f, false).OnComplete(Remove);
    }
    void Remove()
    {
        FastPoolManager.GetPool(poolId, null, false).FastDestroy(gameObject);
    }
}

using UnityEngine;
using TMPro;
using DG.Tweening;
using MovementEffects;
using System.Collections.Generic;

/// <summary>
/// A damage number from the shared pool: it shows at the hit sprite, rises and fades, then goes
/// back to the pool. Players' damage is red, units' gold; a critical hit is marked.
/// </summary>
public class DamageText : MonoBehaviour
{
	[SerializeField]
	TextMeshProUGUI text;

	public void SetDamage(int damage, Transform follow, bool crit, Vector3 position)
	{
		Show(damage, follow, crit, position, Definitions.EnemyDamageCol);
	}

	public void SetPlayerDamage(int damage, Transform follow, bool crit, Vector3 position)
	{
		Show(damage, follow, crit, position, Definitions.PlayerDamageCol);
	}

	void Show(int damage, Transform follow, bool crit, Vector3 position, Color color)
	{
		if (follow != null)
			transform.SetParent(follow, true);
		transform.position = position + new Vector3(0f, 0.5f, 0f);
		text.text = crit ? damage + "!" : damage.ToString();
		text.color = color;
		transform.DOLocalMove(transform.localPosition + new Vector3(0f, 0.75f, 0f), 0.6f);
		text.DOFade(0f, 0.6f);
		Timing.RunCoroutine(_Release(), GetInstanceID().ToString());
	}

	IEnumerator<float> _Release()
	{
		yield return Timing.WaitForSeconds(0.7f);
		transform.SetParent(null, true);
		FastPoolManager.GetPool(Definitions.kDmgTextPoolId).FastDestroy(gameObject);
	}
}

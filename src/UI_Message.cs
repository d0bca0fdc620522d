using System.Collections.Generic;
using MovementEffects;
using TMPro;
using UnityEngine;

/// <summary>
/// Short messages shown over the game for a few seconds, each a pooled line in the list.
/// </summary>
public class UI_Message : MonoBehaviour
{
	[SerializeField]
	private GameObject messagePrefab;
	[SerializeField]
	private Transform list;
	[SerializeField]
	private float showSeconds = 3f;

	/// <summary>
	/// translate looks the text up as a language key first.
	/// </summary>
	public void Show(string text, bool translate)
	{
		if (translate)
			text = LanguageController.instance.Translate(text);
		Debug.Log("Message: " + text);
		GameObject line = FastPoolManager.GetPool(Definitions.kUIMessagePoolId, messagePrefab).FastInstantiate(list);
		line.transform.SetAsLastSibling();
		line.GetComponent<TextMeshProUGUI>().text = text;
		Timing.RunCoroutine(_Hide(line));
	}

	IEnumerator<float> _Hide(GameObject line)
	{
		yield return Timing.WaitForSeconds(showSeconds);
		FastPoolManager.GetPool(Definitions.kUIMessagePoolId, messagePrefab).FastDestroy(line);
	}
}

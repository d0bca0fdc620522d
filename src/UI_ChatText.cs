using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One line of the lobby chat, coloured by kind: public, private, or an enter/leave notice.
/// </summary>
public class UI_ChatText : MonoBehaviour
{
	[SerializeField]
	private Text text;
	[SerializeField]
	private Color publicColor = Color.white;
	[SerializeField]
	private Color privateColor = Color.yellow;
	[SerializeField]
	private Color ignoreColor = Color.gray;

	/// <summary>
	/// Shows the line at the bottom of the list.
	/// </summary>
	public void Chat(string text, bool priv, Transform list, bool ignore)
	{
		this.text.text = text;
		this.text.color = priv ? privateColor : ignore ? ignoreColor : publicColor;
		transform.SetParent(list, false);
		transform.SetAsLastSibling();
	}
}

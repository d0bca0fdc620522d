using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A question with a yes and a no button, and a close button; each runs its action, if any, after
/// closing the panel.
/// </summary>
public class UI_Confirm : UI_Panel
{
	[SerializeField]
	private TextMeshProUGUI message;
	[SerializeField]
	private TextMeshProUGUI yesText;
	[SerializeField]
	private TextMeshProUGUI noText;
	[SerializeField]
	private Button noButton;
	[SerializeField]
	private Button closeButton;

	Action yes;
	Action no;
	Action close;

	protected override void Setup()
	{
		useCanvas = true;
		CanvasOn(false);
	}

	public void ShowConfirm(string text, Action yes, string yesLabel, Action no, string noLabel, Action close, bool showNo, bool showClose)
	{
		message.text = text;
		yesText.text = yesLabel;
		noText.text = noLabel;
		noButton.gameObject.SetActive(showNo);
		closeButton.gameObject.SetActive(showClose);
		this.yes = yes;
		this.no = no;
		this.close = close;
		Show();
	}

	public void Yes()
	{
		Answer(yes);
	}

	public void No()
	{
		Answer(no);
	}

	public void Cancel()
	{
		Answer(close);
	}

	void Answer(Action action)
	{
		Close();
		if (action != null)
			action();
	}
}

/*
 * Drives the character creation screen: opening shows its canvas, pauses the game and copies the
 * character's current face and hair sprites into the preview images. Each picker button raises an
 * event and hands the handler this panel's SetFace or SetHair, so the handler picks the new look
 * and pushes it back into the preview; with no handler nothing changes.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The character screen: hair and face pickers, random looks and the name. The creator answers
/// each pick through the callbacks; closing ends the slow time that opening set.
/// </summary>
public class UI_CharacterCreate : UI_Panel
{
	public delegate void SetFaceCallback(Sprite face);
	public delegate void SetHairCallback(PlayerAsset.Hair hair);
	/// <summary>
	/// Handlers get a setter instead of returning a value, so they may update the preview or leave
	/// it as is.
	/// </summary>
	public delegate void OnChangeHair(SetHairCallback callback);
	public delegate void OnChangeFace(SetFaceCallback callback);
	public delegate void OnRandom(SetFaceCallback callback, SetHairCallback callback2);
	public delegate void OnCreate(string name);

	public event OnChangeHair onNextHair;
	public event OnChangeHair onPrevHair;
	public event OnChangeFace onNextFace;
	public event OnChangeFace onPrevFace;
	public event OnRandom onRandom;
	public event OnCreate onCreate;

	[SerializeField]
	private Image face;
	[SerializeField]
	private Image hair;
	[SerializeField]
	private InputField nameInput;

	protected override void Setup()
	{
		CanvasOn(false);
	}

	protected override void ShowPanel()
	{
		base.ShowPanel();
		CanvasOn(true);
		GameController.instance.Pause(true);
		face.sprite = GameController.instance.character.FaceSprite;
		hair.sprite = GameController.instance.character.HairSprite;
	}

	protected override void HidePanel()
	{
		base.HidePanel();
		CanvasOn(false);
		// Sets the time scale to normal before unpausing, whatever it was while the panel was
		// open.
		Time.timeScale = 1f;
		GameController.instance.Pause(false);
	}

	void SetFace(Sprite sprite)
	{
		face.sprite = sprite;
	}

	void SetHair(PlayerAsset.Hair style)
	{
		hair.sprite = style.sprite;
	}

	public void NextHair()
	{
		if (onNextHair != null)
			onNextHair(SetHair);
	}

	public void PrevHair()
	{
		if (onPrevHair != null)
			onPrevHair(SetHair);
	}

	public void NextFace()
	{
		if (onNextFace != null)
			onNextFace(SetFace);
	}

	public void PrevFace()
	{
		if (onPrevFace != null)
			onPrevFace(SetFace);
	}

	public void Random()
	{
		if (onRandom != null)
			onRandom(SetFace, SetHair);
	}

	public void Create()
	{
		if (onCreate != null)
			onCreate(nameInput.text);
	}
}

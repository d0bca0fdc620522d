using UnityEngine;

/// <summary>
/// The shop's sell area: an item released while the pointer is inside is sold.
/// </summary>
public class UI_SellSlot : MonoBehaviour
{
	public delegate void OnEnterSlot();
	public event OnEnterSlot onEnterSlot;

	public delegate void OnExitSlot();
	public event OnExitSlot onExitSlot;

	public void Enter()
	{
		if (onEnterSlot != null)
			onEnterSlot();
	}

	public void Exit()
	{
		if (onExitSlot != null)
			onExitSlot();
	}
}

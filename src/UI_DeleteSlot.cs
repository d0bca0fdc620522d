/*
 * Acts as a delete drop target. Enter and Exit track whether the pointer is over it. When an
 * inventory or hotkey slot is released while it is, onDelete is raised with that slot's index and
 * a flag saying which bar it came from. Down and Up only pass the pointer actions on.
 */
using UnityEngine.UI;
using UnityEngine;

public class UI_DeleteSlot : MonoBehaviour {


	public delegate void OnDownSlot ();
	public event OnDownSlot onDownSlot;

	public delegate void OnUpSlot ();
	public event OnUpSlot onUpSlot;

	public delegate void OnEnterSlot();
	public event OnEnterSlot onEnterSlot;

	public delegate void OnExitSlot ();
	public event OnExitSlot onExitSlot;

	public delegate void OnDelete(int slot, bool hotkey);
	public event OnDelete onDelete;

	private bool Deleting;

	void Awake(){

	}

	public void OnInventorySlotUpSlot(int up){
		if (Deleting) {
			if (onDelete != null)
				onDelete (up,false);
		}
		// Reset after every release, so a later drop counts as a delete only if the pointer enters
		// again.
		Deleting = false;

	}

	public void OnHotKeyUpSlot(int up){
		if (Deleting) {
			if (onDelete != null)
				onDelete (up, true);
		}
		Deleting = false;

	}

	public virtual void Enter (){
		Deleting = true;
		if (onEnterSlot != null)
			onEnterSlot ();
	}

	public virtual void Exit (){
		Deleting = false;
		if (onExitSlot != null) {
			onExitSlot ();
		}
	}


	public virtual void Down(){
		if (onDownSlot != null) {
			onDownSlot ();
		}
	}

	public virtual void Up(){
		if (onUpSlot != null) {
			onUpSlot ();
		}
	}

}

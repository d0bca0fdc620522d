/// <summary>
/// A placed stone the player comes back to life at; the world state keeps the last one placed.
/// </summary>
public class ResurrectionStone : PlacableObject
{
	protected override void Use()
	{
		GameController.instance.hud.ui_Message.Show(asset.Title, false);
	}
}

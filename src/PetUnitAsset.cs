/// <summary>
/// Marks a unit asset as a pet's; adds nothing to UnitAsset.
/// </summary>
public class PetUnitAsset : UnitAsset
{
}

// Stand-in for the store's product list (PPPP): the gems each product gives; nothing is ever bought here (the build is unpaid).
using UnityEngine;

public class PPPP
{
    static readonly int[] gems = { 100, 550, 1200, 2500, 6500, 14000, 30000, 300, 1000, 3000 };

    public static PPPP Instance { get; } = new PPPP();

    /// <summary>Gems given by product id (0..9); 0 for an unknown id.</summary>
    public int CoinsValue(int id) => id >= 0 && id < gems.Length ? gems[id] : 0;
}

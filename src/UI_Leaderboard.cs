/*
 * Panel that only hides its canvas when it starts.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_Leaderboard : UI_Panel
{

    private void Start()
    {
        CanvasOn(false);
    }
}

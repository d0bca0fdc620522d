/*
 * Loading overlay that starts hidden in Awake and is toggled by showing or hiding its container.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_Loading : MonoBehaviour
{
    public GameObject mainContainer;

    private void Awake()
    {
        Hide();
    }
    public void Show()
    {
        mainContainer.SetActive(true);
    }
    public void Hide()
    {
        mainContainer.SetActive(false);
    }
}

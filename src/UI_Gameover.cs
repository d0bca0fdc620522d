/*
 * Game-over overlay. Gameover picks the heading and button texts from translation keys according
 * to hardcore mode, then opens the panel. Showing activates the container and fades a dimming
 * image in; hiding fades it out and deactivates it. The invite and rate handlers log analytics and
 * then pass the click to the social or game controller.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UI_Gameover : UI_Panel
{
    public Image fader;
    public TextMeshProUGUI gameoverText;
    public TextMeshProUGUI restartText;
    public Image thumbnail;

    public GameObject shareButton;

    protected override void Setup()
    {
        base.Setup();
        containerRectTrans.gameObject.SetActive(false);
        shareButton.SetActive(false);
    }

    private void Start()
    {
    }

    private void GameController_instance_capture_onGameOverCapture()
    {
    }

    public void Gameover(bool hardcore)
    {
        // Acts only while the panel is not Active, so a repeated call while the panel is shown
        // leaves both its texts and its state unchanged.
        if (!Active)
        {
            if (hardcore)
            {
                gameoverText.text = GameController.instance.lang.Translate(Translations.kGameOver);
                restartText.text = GameController.instance.lang.Translate(Translations.kMenu);
            }
            else
            {
                gameoverText.text = GameController.instance.lang.Translate(Translations.kYouDied);
                restartText.text = GameController.instance.lang.Translate(Translations.kRespawn);
            }
            TogglePanel();
        }
    }

    protected override void ShowPanel()
    {
        // The container is activated before base.ShowPanel runs. The fader is activated before its
        // tween so the fade to 0.75 alpha over 0.25 s can be seen.
        containerRectTrans.gameObject.SetActive(true);
        base.ShowPanel();
        ShowFader();
        fader.DOFade(0.75f, 0.25f);
    }

    protected override void HidePanel()
    {
        containerRectTrans.gameObject.SetActive(false);
        base.HidePanel();
        // The fader stays active during its 0.15 s fade-out and is deactivated only in OnComplete.
        fader.DOFade(0f, 0.15f).OnComplete(HideFader);
        shareButton.SetActive(false);
    }

    public void ShareScreen()
    {
        SocialController.instance.PostFacebook();
    }

    public void InviteFriend()
    {
        MyAnalytics.LogClick("Gameover_Invite", "Click");
        SocialController.instance.ShareOthers();
    }

    public void Rate()
    {
        MyAnalytics.LogClick("Gameover_Rate", "Click");
        GameController.instance.Rate();
    }

    public void ShareReplay()
    {
    }

    private void HideFader()
    {
        fader.gameObject.SetActive(false);
    }

    private void ShowFader()
    {
        fader.gameObject.SetActive(true);
    }
}

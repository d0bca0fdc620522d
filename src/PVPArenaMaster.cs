/*
 * Interacting asks the player in a translated confirmation dialog whether they are ready;
 * confirming enters the PVP arena battle.
 */
using UnityEngine;
using Mad.Utility;

public class PVPArenaMaster : Objects {
    public override bool Interact(ObjectAsset obj) {
        GameController.instance.hud.ui_Confirm.ShowConfirm(LanguageController.instance.Translate(Translations.kAreYouReady), new System.Action(Confirm), LanguageController.instance.Translate(Translations.kYes), null, LanguageController.instance.Translate(Translations.kCancel), null, true, true);
        return true;
    }

    void Confirm()
    {
        GameController.instance.pvpArenaController.EnterBattle();
    }
}

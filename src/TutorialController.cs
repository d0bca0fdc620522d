/*
 * Shows one-time tutorial dialogs at game start or when a matching item enters the inventory, and
 * chains each one to its nextTutorial. Start subscribes to both events unless the player skipped
 * before. The handlers look the tutorial up in the serialized array and show it only if its
 * PlayerPrefs flag, keyed by its text, is unset. Skipping saves opt-out flags and unsubscribes.
 */
using System.Collections;
using UnityEngine;

	public class TutorialController : MonoBehaviour {

	[SerializeField]
    TutorialAsset[] tutorials;
    int currentTutorial;
    [SerializeField]
    TutorialAsset NoTut;
    TutorialAsset curTutorial;
    WaitForSeconds wait = new WaitForSeconds(2f);

    void Awake() {

        currentTutorial = PlayerPrefs.GetInt("tut", 0);

        // A missing or 0 value becomes 77701, the id that onGameStarted needs before it begins;
        // the -1 written by SkipTutorial is left as it is.
        if(currentTutorial == 0) {
            currentTutorial = 77701;
        }

    }

	void Start () {
        if(PlayerPrefs.GetInt("notut", 0) == 0) {
            GameController.instance.onGameStarted += GameController_instance_onGameStarted;
            GameController.instance.inventory.onItemAddedToInventory += GameController_instance_inventory_onItemAddedToInventory;

        }
        
	}

    private void GameController_instance_inventory_onItemAddedToInventory(ObjectAsset item, bool silent) {

        curTutorial = GetTutorial(item);

        // GetTutorial falls back to NoTut when nothing matches; only results with tutId above 0
        // are shown.
        if(curTutorial.tutId > 0) {
            if(PlayerPrefs.GetInt(curTutorial.text, 0) == 0) {
                ShowTutorial(curTutorial);
            }
        }

    }

    private void GameController_instance_onGameStarted(bool host) {
        if(currentTutorial == 77701) {
            BeginTutorial();
        }
    }

    void BeginTutorial() {

        curTutorial = GetTutorial(77701);

        if (curTutorial.tutId > 0) {
            if (PlayerPrefs.GetInt(curTutorial.text, 0) == 0) {
                ShowTutorial(curTutorial);
            }
        }
    }

    TutorialAsset GetTutorial(int id) {

        for (int i = 0; i < tutorials.Length; i++) {
            if(tutorials[i].tutId == id) {
                return tutorials[i];
            }
        }

        return NoTut;
    }

    TutorialAsset GetTutorial(ObjectAsset item) {

        for (int i = 0; i < tutorials.Length; i++) {
            // The first matching entry wins.
            if (tutorials[i].objectCondition == item) {
                return tutorials[i];
            }
        }

        return NoTut;
    }

    public void CheckNewbie() {
    }

    void ShowTutorial(TutorialAsset tutorial) {
        curTutorial = tutorial;

        // The flag is set before the dialog opens, so the tutorial counts as seen even if it is
        // never answered.
        PlayerPrefs.SetInt(tutorial.text, 1);
        GameController.instance.hud.ui_Confirm.ShowConfirm(LanguageController.instance.Translate(tutorial.text), NextTutorial,
            LanguageController.instance.Translate(Translations.kYes), SkipTutorial, LanguageController.instance.Translate("Skip Tutorial"), null, true,true);
    }

    void NextTutorial() {

        if (curTutorial.nextTutorial != null) {
            StartCoroutine(NextTutorial(curTutorial.nextTutorial));
        }
    }

    IEnumerator NextTutorial(TutorialAsset tut) {
        // A waitForNext of 2 or 0 uses the cached two-second wait; any other value, say 5, waits 5
        // seconds.
        if (tut.waitForNext != 2f && tut.waitForNext != 0) {
            yield return new WaitForSeconds(tut.waitForNext);
        }
        else {
            yield return wait;    
        }
        ShowTutorial(tut);
    }

    void SkipTutorial() {
        // With notut set, Start stops subscribing in later sessions.
        PlayerPrefs.SetInt("notut", 1);
        PlayerPrefs.SetInt("tut", -1);
        GameController.instance.onGameStarted -= GameController_instance_onGameStarted;
        GameController.instance.inventory.onItemAddedToInventory -= GameController_instance_inventory_onItemAddedToInventory;
    }

}

/*
 * Destroys its own GameObject at startup unless running in the macOS Unity editor.
 */
using System.Collections.Generic;
using UnityEngine;

public class ValidationController : MonoBehaviour {

    public List<ObjectAsset> warnItemList;

    [SerializeField]
    bool full;
    [SerializeField]
    bool showHash;

    void Awake() {
        if (Application.platform != RuntimePlatform.OSXEditor) {
            Destroy(gameObject);
        }
    }
}

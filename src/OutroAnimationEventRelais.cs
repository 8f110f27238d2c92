/*
 * Relays outro events: switching the game view to the end-credits state and telling a named
 * object's AdController to show its real ad.
 */
using Evdarel;
using UnityEngine;

public class OutroAnimationEventRelais : MonoBehaviour {

#pragma warning disable 649
    public Animator myAnimator;
#pragma warning restore 649

    private void ShowEndCredits() {
        myAnimator.enabled = false;
        GameView.Instance.SetGameState(gameObject.name, GameController.State.ENDCREDITS_SCREEN);
	}

    public void SwitchAd(string gameObjectName) {

        // GameObject.Find only finds active objects; a name that is missing or belongs to an
        // inactive object is skipped.
        GameObject go = GameObject.Find(gameObjectName);

        if (go != null) {
            go.GetComponent<AdController>().ShowRealAd();
        }

    }

}

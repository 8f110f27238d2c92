/*
 * Passes player trigger entries to an IActor on the Detector object, or on this object's parent
 * when UseParent is set, which Awake resolves once; ResetMe clears the triggered flag before the
 * base reset.
 */
using Evdarel;
using UnityEngine;

public class ActorDetector : MonoListener
{
    public GameObject Detector;
    public bool UseParent = false;
    private IActor act;
    private bool triggered;

    public override void ResetMe(bool hardReset = false)
    {
        triggered = false;
        base.ResetMe(hardReset);
    }

    void Awake()
    {
        if (UseParent)
        {
            Detector = transform.parent.gameObject;
        }

        act = Detector.GetComponent<IActor>();

        if (act == null)
        {
            this.enabled = false;
        }
    }

    private void OnTriggerEnter(Collider col)
    {
        if (act != null)
        {
            // Only colliders that carry a PlayerView count.
            if (col.gameObject.GetComponent<PlayerView>() != null)
            {
                act.DetectActor(col);
                triggered = true;
            }
        }
    }
}

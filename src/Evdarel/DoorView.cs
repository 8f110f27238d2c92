/*
 * Runs a keyed door. A player holding DoorKey, or a sentinel with a key card of the same ability
 * name when OpenForEnemies is set, opens it on trigger entry and raises a count of actors inside.
 * Exits lower the count, and at zero or below a coroutine closes the door after CloseDelay. Update
 * eases the panel's z scale toward whatever IsDoorOpen reports, and the panel's collider is off
 * while open. Detection sends the game to the die screen unless the devmode pref is set.
 */
using System.Collections;
using UnityEngine;
using Utils.Behaviours;
using Utils.Helpers;
using Pausable = Utils.Behaviours.Pausable;

namespace Evdarel
{
    public class DoorView : ActorView<DoorModel, DoorController<DoorModel>>
    {
        public float OpenSpeed = 5;

        public GameObject DoorVisual;
        float lerpVal;

        bool doorOpen;
        Vector3 newScale;
        public bool OpenForEnemies = true;
        public float CloseDelay = 0.5f;
        private IEnumerator delayRoutine;
        RendererCollector rc;
        Color originalDoorColor;
        MeshRenderer leftPoleMesh;
        MeshRenderer rightPoleMesh;
        int actorsInside = 0;

        public override void Awake()
        {
            base.Awake();
            var component = gameObject.AddComponent<Pausable>();
            component.PauseAnimator = true;
            component.PauseAudioSource = true;
            component.PauseRigidbody = true;
            component.PauseMonoBehaviours = false;

            // This expects the first and third children to each have a child with a MeshRenderer
            // whose second material is the tinted one.
            leftPoleMesh = transform.GetChild(0).GetChild(0).gameObject.GetComponent<MeshRenderer>();
            rightPoleMesh = transform.GetChild(2).GetChild(0).gameObject.GetComponent<MeshRenderer>();
            rc = GetComponent<RendererCollector>();
            // Reading Renderer.materials gives this renderer its own material copies, so the tint
            // does not change shared assets.
            leftPoleMesh.materials[1].color = runtimeModel.DoorColor;
            leftPoleMesh.materials[1].SetColor("_EmissionColor", runtimeModel.DoorColor);
            rightPoleMesh.materials[1].color = runtimeModel.DoorColor;
            rightPoleMesh.materials[1].SetColor("_EmissionColor", runtimeModel.DoorColor);
        }

        public override void Start()
        {
            SetEffectCanvasColor(runtimeModel.DoorColor);
            Controller.OnDetectActor += OnDetectActor;

            DoorVisual.GetComponentInChildren<MeshRenderer>().material.color = runtimeModel.DoorColor;
            DoorVisual.GetComponentInChildren<MeshRenderer>().material.SetColor("_EmissionColor", runtimeModel.DoorColor);

            base.Start();
        }

        public override void FadeIn()
        {
            if (isVisible) return;
            StartCoroutine(FadeTransparentInRoutine(runtimeModel.FadeDuration));
            base.FadeIn();
        }

        public override void FadeOut()
        {
            if (!isVisible) return;
            StartCoroutine(FadeTransparentOutRoutine(runtimeModel.FadeDuration));
            base.FadeOut();
        }

        private IEnumerator FadeTransparentOutRoutine(float duration)
        {
            // This fades the first child of DoorVisual, both its colour and its emission, to alpha
            // 0 along FadeEasing. The loop stops short of duration, so the final assignment lands
            // exactly on the end colour. A duration of 0 sets it at once.
            var transDoor = DoorVisual.transform.GetChild(0).gameObject.GetComponent<MeshRenderer>();
            var startColor = transDoor.material.color;
            var endColor = startColor;
            endColor.a = 0;
            var newCol = startColor;
            for (float t = 0; t < duration; t += Time.deltaTime)
            {
                var normTime = Mathf.InverseLerp(0f, duration, t);
                var val = runtimeModel.FadeEasing.Evaluate(normTime);
                newCol = Color.Lerp(startColor, endColor, val);
                transDoor.material.color = newCol;
                transDoor.material.SetColor("_EmissionColor", newCol);
                yield return null;
            }

            transDoor.material.color = endColor;
            transDoor.material.SetColor("_EmissionColor", endColor);
        }

        private IEnumerator FadeTransparentInRoutine(float duration)
        {
            var transDoor = DoorVisual.transform.GetChild(0).gameObject.GetComponent<MeshRenderer>();
            var startColor = transDoor.material.color;
            // Fading in ends on the full DoorColor, alpha included, rather than only restoring the
            // start colour's alpha.
            Color endColor = runtimeModel.DoorColor;
            var newCol = startColor;
            for (float t = 0; t < duration; t += Time.deltaTime)
            {
                var normTime = Mathf.InverseLerp(0f, duration, t);
                var val = runtimeModel.FadeEasing.Evaluate(normTime);
                newCol = Color.Lerp(startColor, endColor, val);
                transDoor.material.color = newCol;
                transDoor.material.SetColor("_EmissionColor", newCol);
                yield return null;
            }

            transDoor.material.color = endColor;
            transDoor.material.SetColor("_EmissionColor", endColor);
        }
        private void OnDetectActor()
        {
            var devmode = BFPlayerPrefs.GetInt("devmode", 0) > 0;
            if (devmode) return;
            GameView.Instance.SetGameState(gameObject.name, GameController.State.DIE_SCREEN);
        }

        private void OnDisable()
        {
        }

        private void OnEnable()
        {
        }

        public override void Update()

        {
            base.Update();
            // lerpVal runs 0..1 at OpenSpeed per second; the panel's z scale is 1 - lerpVal, so 1
            // is fully open. A door told to close while opening, or to open while closing, turns
            // back from where its panel stands.
            if (IsDoorOpen)
            {
                if (!doorOpen || lerpVal != 1)
                {
                    if (lerpVal < 1)
                    {
                        // The step can carry lerpVal past 1, for example 0.98 + 0.05, for one
                        // frame before the else branch clamps it. At OpenSpeed 5 a full open takes
                        // about 0.2 seconds.
                        lerpVal += Time.deltaTime * OpenSpeed;
                    }
                    else
                    {
                        doorOpen = true;
                        lerpVal = 1;
                    }
                }
            }
            else
            {
                if (doorOpen || lerpVal != 0)
                {
                    if (lerpVal > 0)
                    {
                        lerpVal -= Time.deltaTime * OpenSpeed;
                    }
                    else
                    {
                        lerpVal = 0;
                        doorOpen = false;
                    }
                }
            }

            newScale = new Vector3(1, 1, 1 - lerpVal);
            DoorVisual.transform.localScale = newScale;
        }

        public override void OnDestroy()
        {
            Controller.OnDetectActor -= OnDetectActor;
            base.OnDestroy();
        }

        public override void OnTriggerEnter(Collider col)
        {
            var playerView = col.gameObject.GetComponent<PlayerView>();
            if (playerView != null)
            {
                // The key check first cancels any pending delayed close, so a close already
                // counting down is called off.
                if (playerView.HasAbility(runtimeModel.DoorKey))
                {
                    if (delayRoutine != null)
                        StopCoroutine(delayRoutine);
                    actorsInside++;
                    OpenDoor(true);
                }
            }
            else
            {
                if (OpenForEnemies)
                {
                    var sentinelView = col.gameObject.GetComponent<SentinelView>();
                    if (sentinelView != null)
                    {
                        // Each matching key card counts, so a sentinel holding two cards with the
                        // door's ability name adds two and opens twice.
                        foreach (var abilityModel in sentinelView.MyKeyCards)
                        {
                            if (abilityModel.AbilityName == runtimeModel.DoorKey.AbilityName)
                            {
                                if (delayRoutine != null)
                                    StopCoroutine(delayRoutine);
                                actorsInside++;
                                OpenDoor(true);
                            }
                        }
                    }
                }
            }

            // The base handler runs for every collider, whether or not it opened the door.
            base.OnTriggerEnter(col);
        }
        public override void OpenDoor(bool en)
        {
            // The sound plays on every call, including when the door is already open.
            AudioObject.Play(SFXManager.SFXGroup, runtimeModel.DoorOpenSound, transform.position);
            DoorVisual.GetComponent<Collider>().enabled = false;
            base.OpenDoor(en);
        }
        public override void CloseDoor()
        {
            DoorVisual.GetComponent<Collider>().enabled = true;
            base.CloseDoor();
        }

        public void OnTriggerExit(Collider col)
        {
            var playerView = col.gameObject.GetComponent<PlayerView>();
            if (playerView != null)
            {
                if (playerView.HasAbility(runtimeModel.DoorKey))
                {
                    actorsInside--;
                }
            }

            // The sentinel check is not in an else, so it runs for every collider and mirrors the
            // entry counting card by card.
            if (OpenForEnemies)
            {
                var sentinelView = col.gameObject.GetComponent<SentinelView>();
                if (sentinelView != null)
                {
                    foreach (var abilityModel in sentinelView.MyKeyCards)
                    {
                        if (abilityModel.AbilityName == runtimeModel.DoorKey.AbilityName)
                        {
                            actorsInside--;
                        }
                    }
                }
            }

            // Any exit, even by a collider that was never counted, restarts the close timer while
            // the count is zero or below.
            if (actorsInside <= 0)
            {
                delayedClose(CloseDelay);
            }
        }

        void delayedClose(float delay)
        {
            if (delayRoutine != null)
                StopCoroutine(delayRoutine);
            // The IEnumerator is kept so that a later entry or exit can stop this exact routine.
            delayRoutine = delayedCloseRoutine(delay);
            StartCoroutine(delayRoutine);
        }

        IEnumerator delayedCloseRoutine(float delay)
        {
            yield return new WaitForSeconds(delay);
            // Resetting to zero after closing stops a negative count from lasting into the next
            // opening.
            actorsInside = 0;
            CloseDoor();
            delayRoutine = null;
        }

        public override void DetectActor(Collider col)
        {
            // Trigger detection takes the same die-screen path as the controller's event.
            OnDetectActor();
        }
    }
}

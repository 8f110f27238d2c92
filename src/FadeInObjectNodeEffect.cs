/*
 * Shows and hides the group of scene objects listed on a BuildingFadeController when a player or
 * movable object triggers or leaves this node effect. The effect flips the controller's IsVisible
 * flag, then walks each list. Opaque meshes fade through their materials' "_Cutoff", driven to 0
 * on fade-in and 1 on fade-out. Transparent meshes fade through colour alpha and emission, and
 * sprites through material alpha, all by coroutines on this component. Node, sentinel, camera and
 * door views run their own fades, and collectables are switched on or off. FadeIn and FadeOut
 * replay this with the player as actor, and GameStart can hide the group.
 */
using UnityEngine;
using System.Collections;

public class FadeInObjectNodeEffect : NodeEffect
{
    /// <summary>
    /// Length in seconds of each coroutine-driven fade; a value of zero or less makes the mesh and
    /// sprite helpers snap straight to their end state instead of starting a coroutine.
    /// </summary>
    public float FadeDuration;
    /// <summary>
    /// Maps linear progress 0..1 to the blend factor used in every Lerp; the curve's value at 0 is
    /// applied on the first frame, and the final values are set outright after each loop, so the
    /// curve's end value never decides the end state.
    /// </summary>
    public AnimationCurve FadeEasing;
    /// <summary>
    /// When false, ReallyUndoEffect does nothing at all, so a group that has faded in stays shown
    /// until GameStart or other code hides it.
    /// </summary>
    public bool FadeBackOutOnLeave = false;
    /// <summary>
    /// Holds the lists of objects to fade and the IsVisible flag that gates both directions; the
    /// flag lives on the controller rather than on this effect, so whatever else sets it also
    /// decides whether these fades run.
    /// </summary>
    public BuildingFadeController Controller;
    /// <summary>
    /// Lets GameStart force the group hidden through FadeAllOut.
    /// </summary>
    public bool ResetOnGameStart = false;

    public override string GetName => "FadeInObjectNodeEffect";

    /// <summary>
    /// Runs the fade-in with the player as actor, so it only takes effect if that player object is
    /// a PlayerView or MovableObjectView.
    /// </summary>
    public void FadeIn()
    {
        Evdarel.IActor actor = Evdarel.GameView.Instance.Player;
        ReallyDoEffect(actor);
    }

    /// <summary>
    /// Same for the fade-out; it still does nothing unless FadeBackOutOnLeave is set.
    /// </summary>
    public void FadeOut()
    {
        Evdarel.IActor actor = Evdarel.GameView.Instance.Player;
        ReallyUndoEffect(actor);
    }

    /// <summary>
    /// Fades the group in when a player or movable object arrives, and only if the controller is
    /// not already visible; any other actor type is ignored.
    /// </summary>
    public override void ReallyDoEffect(Evdarel.IActor actor)
    {
        if (actor is Evdarel.PlayerView || actor is Evdarel.MovableObjectView)
        {
            if (!Controller.IsVisible)
            {
                // The flag is set before any fade starts, so a second trigger while the group is
                // already shown finds IsVisible true and returns without restarting the fades.
                Controller.IsVisible = true;
                // Stop any coroutines that might already be going. This should get rid
                // of the weird glitches that happen when you run between buildings a lot.
                Controller.StopAll();
                // Each list skips null entries, so empty or destroyed slots in the controller do
                // not stop the rest from fading.
                foreach (MeshRenderer mr in Controller.FadeMeshes)
                {
                    if (mr == null)
                        continue;
                    FadeIn(FadeDuration, mr);
                }
                foreach (MeshRenderer mr in Controller.TransparentFadeMeshes)
                {
                    if (mr == null)
                        continue;
                    FadeInTransparent(FadeDuration, mr);
                }
                foreach (SpriteRenderer sr in Controller.FadeSprites)
                {
                    if (sr == null)
                        continue;
                    FadeInSprite(FadeDuration, sr);
                }
                foreach (Evdarel.NodeView nv in Controller.FadeNodes)
                {
                    if (nv == null)
                        continue;
                    // Nodes receive this effect's duration, while sentinels, cameras and doors
                    // below are faded with no duration passed.
                    nv.FadeIn(FadeDuration);
                }
                foreach (Evdarel.SentinelView sv in Controller.FadeSentinels)
                {
                    if (sv == null)
                        continue;
                    sv.FadeIn();
                }
                foreach (Evdarel.CameraView cv in Controller.FadeCameras)
                {
                    if (cv == null)
                        continue;
                    cv.FadeIn();
                }
                foreach (Evdarel.DoorView dv in Controller.FadeDoors)
                {
                    if (dv == null)
                        continue;
                    dv.FadeIn();
                }
                foreach (Evdarel.CollectableView cv in Controller.FadeCollectables)
                {
                    if (cv == null)
                        continue;
                    // Collectables are not faded; they reappear at once.
                    cv.gameObject.SetActive(true);
                }
                // Runs once per real fade-in, after all the fades have been started but before
                // their coroutines finish.
                Controller.UpdateLevelProgress();
            }
        }
    }

    /// <summary>
    /// Mirror of ReallyDoEffect that hides the group, gated first by FadeBackOutOnLeave, then by
    /// actor type and current visibility.
    /// </summary>
    public override void ReallyUndoEffect(Evdarel.IActor actor)
    {
        if (FadeBackOutOnLeave)
        {
            if (actor is Evdarel.PlayerView || actor is Evdarel.MovableObjectView)
            {
                if (Controller.IsVisible)
                {
                    Controller.IsVisible = false;
                    // A fade-in still running would fight the fade-out.
                    Controller.StopAll();
                    foreach (MeshRenderer mr in Controller.FadeMeshes)
                    {
                        if (mr == null)
                            continue;
                        FadeOut(FadeDuration, mr);
                    }
                    foreach (MeshRenderer mr in Controller.TransparentFadeMeshes)
                    {
                        if (mr == null)
                            continue;
                        FadeOutTransparent(FadeDuration, mr);
                    }
                    foreach (SpriteRenderer sr in Controller.FadeSprites)
                    {
                        if (sr == null)
                            continue;
                        FadeOutSprite(FadeDuration, sr);
                    }
                    foreach (Evdarel.NodeView nv in Controller.FadeNodes)
                    {
                        if (nv == null)
                            continue;
                        nv.FadeOut(FadeDuration);
                    }
                    foreach (Evdarel.SentinelView sv in Controller.FadeSentinels)
                    {
                        if (sv == null)
                            continue;
                        sv.FadeOut();
                    }
                    foreach (Evdarel.CameraView cv in Controller.FadeCameras)
                    {
                        if (cv == null)
                            continue;
                        cv.FadeOut();
                    }
                    foreach (Evdarel.DoorView dv in Controller.FadeDoors)
                    {
                        if (dv == null)
                            continue;
                        dv.FadeOut();
                    }
                    foreach (Evdarel.CollectableView cv in Controller.FadeCollectables)
                    {
                        if (cv == null)
                            continue;
                        cv.gameObject.SetActive(false);
                    }
                }
            }
            // This call sits outside the actor and visibility checks, so with FadeBackOutOnLeave
            // set it runs on every undo, even when nothing was hidden; ReallyDoEffect updates
            // progress only after a real fade-in.
            Controller.UpdateLevelProgress();
        }
    }

    /// <summary>
    /// With ResetOnGameStart set, the group is hidden at game start with no actor or
    /// FadeBackOutOnLeave check.
    /// </summary>
    public override void GameStart()
    {
        if (ResetOnGameStart)
        {
            FadeAllOut();
        }
    }
    
    /// <summary>
    /// Registers this effect with its controller once the base setup has run, so Controller must
    /// already be assigned when Awake runs.
    /// </summary>
    public override void Awake()
    {
        base.Awake();
        Controller.register(this);
    }

    public override void ResetMe(bool hardreset = false)
    {
        base.ResetMe(hardreset);
    }

    /// <summary>
    /// Hides the group with no actor check; it does nothing when IsVisible is already false, so a
    /// group that starts hidden is left as it is.
    /// </summary>
    private void FadeAllOut()
    {
        if (Controller.IsVisible)
        {
            Controller.IsVisible = false;
            // Stop any coroutines that might already be going. This should get rid
            // of the weird glitches that happen when you run between buildings a lot.
            Controller.StopAll();
            foreach (MeshRenderer mr in Controller.FadeMeshes)
            {
                if (mr == null)
                    continue;
                // A duration of 0 takes the snap branch, so meshes are hidden in the same frame
                // with no coroutine. Nodes get 0.1 seconds, transparent meshes and sprites the full
                // FadeDuration.
                FadeOut(0.0f, mr);
            }
            foreach (MeshRenderer mr in Controller.TransparentFadeMeshes)
            {
                if (mr == null)
                    continue;
                FadeOutTransparent(FadeDuration, mr);
            }
            foreach (SpriteRenderer sr in Controller.FadeSprites)
            {
                if (sr == null)
                    continue;
                FadeOutSprite(FadeDuration, sr);
            }
            foreach (Evdarel.NodeView nv in Controller.FadeNodes)
            {
                if (nv == null)
                    continue;
                nv.FadeOut(0.1f);
            }
            foreach (Evdarel.CameraView cam in Controller.FadeCameras)
            {
                if (cam == null)
                    continue;
                cam.FadeOut();
            }
            foreach (Evdarel.SentinelView sv in Controller.FadeSentinels)
            {
                if (sv == null)
                    continue;
                sv.FadeOut();
            }
            foreach (Evdarel.DoorView dv in Controller.FadeDoors)
            {
                if (dv == null)
                    continue;
                dv.FadeOut();
            }
            foreach (Evdarel.CollectableView cv in Controller.FadeCollectables)
            {
                if (cv == null)
                    continue;
                cv.gameObject.SetActive(false);
            }
            Controller.UpdateLevelProgress();
        }
    }

    /// <summary>
    /// Lowers "_Cutoff" toward 0 on every material of the renderer; a duration of zero or less sets
    /// it at once.
    /// </summary>
    private void FadeIn(float duration, MeshRenderer mr)
    {
        if (duration > 0.0f)
        {
            StartCoroutine(FadeInRoutine(duration, mr));
        }
        else
        {
            foreach (Material m in mr.materials)
                m.SetFloat("_Cutoff", 0);
        }
    }

    /// <summary>
    /// Starts from the first material's cutoff and writes the same value to every material, so
    /// materials that began at different cutoffs are brought into step. Example: start 0.4,
    /// duration 0.5 s, linear curve; at timer 0.25, t is 0.5 and the cutoff becomes 0.2.
    /// </summary>
    private IEnumerator FadeInRoutine(float duration, MeshRenderer mr)
    {
        float start = mr.materials[0].GetFloat("_Cutoff");
        // The timer grows by the frame time after each yield, so the loop ends on the first frame
        // where it reaches the duration; the last eased value may fall short of the target, which
        // the loop after it sets exactly.
        for (float timer = 0.0f; timer < duration; timer += Time.deltaTime)
        {
            float t = Mathf.InverseLerp(0.0f, duration, timer);
            float tt = FadeEasing.Evaluate(t);
            foreach (Material m in mr.materials)
                m.SetFloat("_Cutoff", Mathf.Lerp(start, 0.0f, tt));
            yield return null;
        }
        foreach (Material m in mr.materials)
            m.SetFloat("_Cutoff", 0);
    }

    /// <summary>
    /// Counterpart that raises "_Cutoff" to 1, at once when the duration is zero or less.
    /// </summary>
    private void FadeOut(float duration, MeshRenderer mr)
    {
        if (duration > 0.0f)
        {
            StartCoroutine(FadeOutRoutine(duration, mr));
        }
        else
        {
            for (int i = 0; i < mr.materials.Length; i++)
                mr.materials[i].SetFloat("_Cutoff", 1);
        }
    }

    /// <summary>
    /// Same stepping as FadeInRoutine but toward 1; from a start of 0 with a linear curve, halfway
    /// through the cutoff is 0.5.
    /// </summary>
    private IEnumerator FadeOutRoutine(float duration, MeshRenderer mr)
    {
        float start = mr.materials[0].GetFloat("_Cutoff");
        for (float timer = 0.0f; timer < duration; timer += Time.deltaTime)
        {
            float t = Mathf.InverseLerp(0.0f, duration, timer);
            float tt = FadeEasing.Evaluate(t);
            for (int i = 0; i < mr.materials.Length; i++)
                mr.materials[i].SetFloat("_Cutoff", Mathf.Lerp(start, 1.0f, tt));
            yield return null;
        }
        for (int i = 0; i < mr.materials.Length; i++)
            mr.materials[i].SetFloat("_Cutoff", 1);
    }

    /// <summary>
    /// The snap path writes alpha into the sprite's material colour and keeps that material's RGB.
    /// </summary>
    private void FadeOutSprite(float duration, SpriteRenderer sr)
    {
        if (duration > 0.0f)
        {
            StartCoroutine(FadeOutSpriteRoutine(duration, sr));
        }
        else
        {
            Color col = sr.material.color;
            col.a = 0.0f;
            sr.material.color = col;
        }
    }

    private void FadeInSprite(float duration, SpriteRenderer sr)
    {
        if (duration > 0.0f)
        {
            StartCoroutine(FadeInSpriteRoutine(duration, sr));
        }
        else
        {
            Color col = sr.material.color;
            col.a = 1.0f;
            sr.material.color = col;
        }
    }

    /// <summary>
    /// RGB comes from the renderer's own colour while the result goes to the material colour, and
    /// alpha always runs from 1 to 0 whatever it was, so a half-faded sprite jumps back to full
    /// before fading.
    /// </summary>
    private IEnumerator FadeOutSpriteRoutine(float duration, SpriteRenderer sr)
    {
        Color c = sr.color;
        for (float timer = 0.0f; timer < duration; timer += Time.deltaTime)
        {
            float t = Mathf.InverseLerp(0.0f, duration, timer);
            float tt = FadeEasing.Evaluate(t);
            c.a = Mathf.Lerp(1.0f, 0.0f, tt);
            sr.material.color = c;
            yield return null;
        }
        c.a = 0.0f;
        sr.material.color = c;
    }

    /// <summary>
    /// Same, with alpha from 0 to 1; a sprite caught midway by a new fade restarts from fully
    /// transparent.
    /// </summary>
    private IEnumerator FadeInSpriteRoutine(float duration, SpriteRenderer sr)
    {
        Color c = sr.color;
        for (float timer = 0.0f; timer < duration; timer += Time.deltaTime)
        {
            float t = Mathf.InverseLerp(0.0f, duration, timer);
            float tt = FadeEasing.Evaluate(t);
            c.a = Mathf.Lerp(0.0f, 1.0f, tt);
            sr.material.color = c;
            yield return null;
        }
        c.a = 1.0f;
        sr.material.color = c;
    }

    /// <summary>
    /// Transparent meshes fade to alpha 0 and, where the material has "_EmissionColor", to black
    /// emission.
    /// </summary>
    private void FadeOutTransparent(float duration, MeshRenderer mr)
    {
        Color c = Color.white;
        if (duration > 0.0f)
        {
            StartCoroutine(FadeOutTransparentRoutine(duration, mr));
        }
        else
        {
            for (int i = 0; i < mr.materials.Length; i++)
            {
                if (mr.materials[i].HasProperty("_EmissionColor"))
                {
                    mr.materials[i].SetColor("_EmissionColor", Color.black);
                }
                c = mr.materials[i].color;
                c.a = 0f;
                mr.materials[i].color = c;
            }
        }
    }

    /// <summary>
    /// Fade-in targets alpha 0.5, not 1, and white emission where the material has
    /// "_EmissionColor".
    /// </summary>
    private void FadeInTransparent(float duration, MeshRenderer mr)
    {
        Color c = Color.white;
        if (duration > 0.0f)
        {
            StartCoroutine(FadeInTransparentRoutine(duration, mr));
        }
        else
        {
            for (int i = 0; i < mr.materials.Length; i++)
            {
                if (mr.materials[i].HasProperty("_EmissionColor"))
                {
                    mr.materials[i].SetColor("_EmissionColor", Color.white);
                }
                c = mr.materials[i].color;
                c.a = 0.5f;
                mr.materials[i].color = c;
            }
        }
    }

    /// <summary>
    /// Each frame reads the current colour again and lerps from it toward the target, so progress
    /// compounds instead of following the curve from a fixed start. Example with a linear curve:
    /// alpha 0.5 at tt 0.5 gives 0.25, and a next frame at tt 0.6 gives 0.1.
    /// </summary>
    private IEnumerator FadeOutTransparentRoutine(float duration, MeshRenderer mr)
    {
        Color origColor = Color.white;
        Color newCol = Color.white;

        for (float timer = 0.0f; timer < duration; timer += Time.deltaTime)
        {
            float t = Mathf.InverseLerp(0.0f, duration, timer);
            float tt = FadeEasing.Evaluate(t);
            for (int i = 0; i < mr.materials.Length; i++)
            {
                if (mr.materials[i].HasProperty("_EmissionColor"))
                {
                    origColor = mr.materials[i].GetColor("_EmissionColor");
                    newCol = Color.black;
                    mr.materials[i].SetColor("_EmissionColor", Color.Lerp(origColor, newCol, tt));
                }
                origColor = mr.materials[i].color;
                newCol = mr.materials[i].color;
                newCol.a = 0f;
                mr.materials[i].color = Color.Lerp(origColor, newCol, tt);
            }
            yield return null;
        }
        // Sets the end state outright, since the compounded lerp may stop short of it.
        for (int i = 0; i < mr.materials.Length; i++)
        {
            if (mr.materials[i].HasProperty("_EmissionColor"))
            {
                origColor = mr.materials[i].GetColor("_EmissionColor");
                newCol = Color.black;
                mr.materials[i].SetColor("_EmissionColor", newCol);
            }
            origColor = mr.materials[i].color;
            newCol = mr.materials[i].color;
            newCol.a = 0f;
            mr.materials[i].color = newCol;
        }
    }

    /// <summary>
    /// Same compounding as the fade-out but toward alpha 0.5 and white emission; starting from
    /// alpha 0 at tt 0.5, alpha reaches 0.25 in one frame.
    /// </summary>
    private IEnumerator FadeInTransparentRoutine(float duration, MeshRenderer mr)
    {
        Color origColor = Color.white;
        Color newCol = Color.white;

        for (float timer = 0.0f; timer < duration; timer += Time.deltaTime)
        {
            float t = Mathf.InverseLerp(0.0f, duration, timer);
            float tt = FadeEasing.Evaluate(t);
            for (int i = 0; i < mr.materials.Length; i++)
            {
                if (mr.materials[i].HasProperty("_EmissionColor"))
                {
                    origColor = mr.materials[i].GetColor("_EmissionColor");
                    newCol = Color.white;
                    mr.materials[i].SetColor("_EmissionColor", Color.Lerp(origColor, newCol, tt));
                }
                origColor = mr.materials[i].color;
                newCol = mr.materials[i].color;
                newCol.a = 0.5f;
                mr.materials[i].color = Color.Lerp(origColor, newCol, tt);
            }
            yield return null;
        }
        // Sets alpha 0.5 and white emission outright once the loop ends.
        for (int i = 0; i < mr.materials.Length; i++)
        {
            if (mr.materials[i].HasProperty("_EmissionColor"))
            {
                origColor = mr.materials[i].GetColor("_EmissionColor");
                newCol = Color.white;
                mr.materials[i].SetColor("_EmissionColor", newCol);
            }
            origColor = mr.materials[i].color;
            newCol = mr.materials[i].color;
            newCol.a = 0.5f;
            mr.materials[i].color = newCol;
        }
    }
}

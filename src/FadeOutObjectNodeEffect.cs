/*
 * Hides and restores a group of scene objects held by a shared BuildingFadeController when a
 * player or movable object reaches or leaves the node. ReallyDoEffect (on arrival),
 * ReallyUndoEffect (on leaving) and FadeAllIn (at game start) each check and flip
 * Controller.IsVisible and call Controller.StopAll. They then walk every Controller list. Cutoff
 * meshes, transparent meshes and sprites are animated by coroutines on this component; nodes,
 * sentinels, cameras and doors run their own FadeOut or FadeIn; collectables are switched on or
 * off. Because IsVisible lives on the Controller, every effect sharing it sees the same state, so
 * a fade-out while already hidden, or a fade-in while already shown, does nothing. Each pass ends
 * with Controller.UpdateLevelProgress.
 */
using UnityEngine;
using System.Collections;
using Evdarel;
using System.Collections.Generic;

public class FadeOutObjectNodeEffect : NodeEffect
{
    /// <summary>
    /// Seconds each mesh, sprite and node fade takes. At 0 or below, the mesh and sprite helpers
    /// set their end values at once instead of starting a coroutine.
    /// </summary>
    public float FadeDuration = 2.0f;
    /// <summary>
    /// Maps normalised fade time (0 at the start, 1 at FadeDuration) to the lerp factor used each
    /// frame. It must be assigned, since every fade routine evaluates it.
    /// </summary>
    public AnimationCurve FadeEasing;

    /// <summary>
    /// Holds the lists of objects to fade and the shared IsVisible flag. Awake registers this
    /// effect with it only when it is set.
    /// </summary>
    public BuildingFadeController Controller;

    /// <summary>
    /// When false, leaving the node never fades anything back in, and the public FadeIn() does
    /// nothing either, since both go through ReallyUndoEffect.
    /// </summary>
    public bool FadeBackInOnLeave = false;
    /// <summary>
    /// When true, GameStart restores the whole group through FadeAllIn, whatever FadeBackInOnLeave
    /// says.
    /// </summary>
    public bool ResetOnGameStart = false;

    public override string GetName
    {
        get
        {
            return "FadeOutObjectNodeEffect";
        }
    }

    public override void Awake()
    {
        base.Awake();

        if (Controller != null)
        {
            Controller.register(this);
        }
    }

    public void FadeIn()
    {
        // Passes the player as the actor so that the PlayerView check in ReallyUndoEffect passes.
        // This lets other code fade the group back in without an actor leaving the node.
        var actor = GameView.Instance.Player;
        ReallyUndoEffect(actor);
    }

    public void FadeOut()
    {
        // Uses the player for the same reason as FadeIn. The fade-out still happens only while the
        // Controller reports the group visible.
        var actor = GameView.Instance.Player;
        ReallyDoEffect(actor);
    }

    public override void ReallyDoEffect(IActor actor)
    {
        // Only players and movable objects hide the group, and only while it is visible. IsVisible
        // is cleared before anything else, so a repeat call from this or another effect on the
        // same Controller returns here.
        if ((actor is PlayerView || actor is MovableObjectView) && Controller.IsVisible)
        {
            Controller.IsVisible = false;

            // Stops running fades before new ones start, just as the fade-in path does, so a
            // fade-in still in progress does not fight this fade-out.
            Controller.StopAll();

            foreach (var item in Controller.FadeMeshes)
            {
                // Unassigned or destroyed list entries are skipped, so one missing object does not
                // stop the rest of the group.
                if (item == null)
                    continue;

                FadeOut(FadeDuration, item);
            }

            foreach (var item in Controller.TransparentFadeMeshes)
            {
                if (item == null)
                    continue;

                FadeOutTransparent(FadeDuration, item);
            }

            foreach (var item in Controller.FadeSprites)
            {
                if (item == null)
                    continue;

                FadeOutSprite(FadeDuration, item);
            }

            foreach (var item in Controller.FadeNodes)
            {
                if (item == null)
                    continue;
                // Nodes get FadeDuration, while the sentinels, cameras and doors below are called
                // without a duration and use their own timing.
                item.FadeOut(FadeDuration);
            }

            foreach (IActor item in Controller.FadeSentinels)
            {
                if (item == null)
                    continue;

                item.FadeOut();
            }

            foreach (var item in Controller.FadeCameras)
            {
                if (item == null)
                    continue;

                item.FadeOut();
            }

            foreach (var item in Controller.FadeDoors)
            {
                if (item == null)
                    continue;

                item.FadeOut();
            }

            foreach (var item in Controller.FadeCollectables)
            {
                if (item == null)
                    continue;

                // Collectables are not faded but switched off, so they vanish at once and return
                // at once on a fade-in.
                item.gameObject.SetActive(false);
            }

            // Called once per fade-out, after the collectables have been deactivated.
            Controller.UpdateLevelProgress();
        }
    }

    public override void ReallyUndoEffect(IActor actor)
    {
        // Unlike the fade-out, this path also needs FadeBackInOnLeave. Without it, the only
        // fade-in here is FadeAllIn at game start.
        if (FadeBackInOnLeave && (actor is PlayerView || actor is MovableObjectView) )
        {
            if (!Controller.IsVisible)
            {
                // Marked visible before the fades begin. A repeat fade-in therefore returns at the
                // check above, while a fade-out may start at once and stop these fades through
                // StopAll.
                Controller.IsVisible = true;

                // A fade-out still running would fight the fade-in.
                Controller.StopAll();

                foreach (var item in Controller.FadeMeshes)
                {
                    if (item == null)
                        continue;

                    FadeIn(FadeDuration, item);
                }

                foreach (var item in Controller.TransparentFadeMeshes)
                {
                    if (item == null)
                        continue;

                    FadeInTransparent(FadeDuration, item);
                }

                foreach (var item in Controller.FadeSprites)
                {
                    if (item == null)
                        continue;

                    FadeInSprite(FadeDuration, item);
                }

                foreach (var item in Controller.FadeNodes)
                {
                    if (item == null)
                        continue;
                    item.FadeIn(FadeDuration);
                }

                foreach (var item in Controller.FadeSentinels)
                {
                    if (item == null)
                        continue;

                    item.FadeIn();
                }

                foreach (var item in Controller.FadeCameras)
                {
                    if (item == null)
                        continue;

                    item.FadeIn();
                }

                foreach (var item in Controller.FadeDoors)
                {
                    if (item == null)
                        continue;

                    item.FadeIn();
                }

                foreach (var item in Controller.FadeCollectables)
                {
                    if (item == null)
                        continue;

                    item.gameObject.SetActive(true);
                }

                if(Controller != null)
                {
                    Controller.UpdateLevelProgress();
                }
            }
        }
    }

    public override void GameStart()
    {
        // The group is restored only when ResetOnGameStart is set; otherwise nothing here changes
        // its state.
        if (ResetOnGameStart)
        {
            FadeAllIn();
        }
    }

    public  override void ResetMe(bool hardreset = false)
    {
        // The base reset clears triggered on a hard reset. Nothing here touches
        // Controller.IsVisible or the renderers.
        base.ResetMe(hardreset);
    }

    /// <summary>
    /// Cutoff meshes are restored with duration 0, so they snap back at once and nodes use a short
    /// 0.1 second fade. Transparent meshes and sprites still take FadeDuration. Collectables are
    /// reactivated and the progress updated, as on a fade back in.
    /// </summary>
    private void FadeAllIn()
    {
        // Does nothing when the group is already visible. Unlike ReallyUndoEffect, it ignores
        // FadeBackInOnLeave and takes no actor.
        if (!Controller.IsVisible)
        {
            Controller.IsVisible = true;

            Controller.StopAll();

            foreach (var item in Controller.FadeMeshes)
            {
                if (item == null)
                    continue;

                FadeIn(0, item);
            }

            foreach (var item in Controller.TransparentFadeMeshes)
            {
                if (item == null)
                    continue;

                FadeInTransparent(FadeDuration, item);
            }

            foreach (var item in Controller.FadeSprites)
            {
                if (item == null)
                    continue;

                FadeInSprite(FadeDuration, item);
            }

            foreach (var item in Controller.FadeNodes)
            {
                if (item == null)
                    continue;
                item.FadeIn(0.1f);
            }

            foreach (var item in Controller.FadeSentinels)
            {
                if (item == null)
                    continue;

                item.FadeIn();
            }

            foreach (var item in Controller.FadeCameras)
            {
                if (item == null)
                    continue;

                item.FadeIn();
            }

            foreach (var item in Controller.FadeDoors)
            {
                if (item == null)
                    continue;

                item.FadeIn();
            }

            foreach (var item in Controller.FadeCollectables)
            {
                if (item == null)
                    continue;

                item.gameObject.SetActive(true);
            }

            Controller.UpdateLevelProgress();
        }
    }

    /// <summary>
    /// Cutoff fade-out. A positive duration starts FadeOutRoutine; otherwise every material's
    /// _Cutoff is set to 1 at once, the same end value the routine reaches.
    /// </summary>
    void FadeOut(float duration, MeshRenderer mr)
    {
        if (duration > 0)
        {
            StartCoroutine(FadeOutRoutine(duration, mr));
        }
        else
        {
            for (int i = 0; i < mr.materials.Length; i++)
            {
                mr.materials[i].SetFloat("_Cutoff", 1.0f);
            }
        }
    }

    /// <summary>
    /// Mirror of FadeOut with a target _Cutoff of 0. FadeAllIn passes duration 0 to take the
    /// immediate branch.
    /// </summary>
    void FadeIn(float duration, MeshRenderer mr)
    {

        if (duration > 0)
        {
            StartCoroutine(FadeInRoutine(duration, mr));
        }
        else
        {
            for (int i = 0; i < mr.materials.Length; i++)
            {
                mr.materials[i].SetFloat("_Cutoff", 0.0f);
            }
        }
    }

    /// <summary>
    /// The immediate branch turns emission black where the shader has _EmissionColor, and sets
    /// alpha to 0 while keeping each material's RGB.
    /// </summary>
    void FadeOutTransparent(float duration, MeshRenderer mr)
    {
        Color origColor = Color.white;

        if (duration > 0)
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

                origColor = mr.materials[i].color;
                origColor.a = 0;
                mr.materials[i].color = origColor;
            }
        }
    }

    /// <summary>
    /// Fade-in targets are fixed rather than remembered: white emission and alpha 0.5. A material
    /// that started with another alpha or emission comes back with these values.
    /// </summary>
    void FadeInTransparent(float duration, MeshRenderer mr)
    {
        Color origColor = Color.white;

        if (duration > 0)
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

                origColor = mr.materials[i].color;
                origColor.a = 0.5f;
                mr.materials[i].color = origColor;
            }
        }
    }

    /// <summary>
    /// Each frame lerps from the material's current colour, not from a value saved at the start, so
    /// the eased factor compounds. If eased were 0.2 on two frames, alpha would go from 0.5 to 0.4
    /// to 0.32.
    /// </summary>
    IEnumerator FadeOutTransparentRoutine(float duration, MeshRenderer mr)
    {
        Color origColor = Color.white;
        Color newCol = Color.white; ;

        // t grows by the frame time after each yield, so the loop runs for about duration seconds.
        // Callers start this routine only with a positive duration.
        for (float t = 0; t < duration; t += Time.deltaTime)
        {
            float value = Mathf.InverseLerp(0, duration, t);
            float eased = FadeEasing.Evaluate(value);

            for (int i = 0; i < mr.materials.Length; i++)
            {
                if (mr.materials[i].HasProperty("_EmissionColor"))
                {

                    origColor = mr.materials[i].GetColor("_EmissionColor");
                    newCol = Color.black;
                    mr.materials[i].SetColor("_EmissionColor", Color.Lerp(origColor, newCol, eased));
                }

                origColor = mr.materials[i].color;
                newCol =mr.materials[i].color;
                newCol.a = 0;
                mr.materials[i].color = Color.Lerp(origColor, newCol, eased);
            }

            yield return null;
        }

        // Writes the exact end values after the loop, because the last eased factor need not reach
        // 1 and the compounding lerp leaves a remainder.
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
            newCol.a = 0;
            mr.materials[i].color = newCol;
        }
    }

    /// <summary>
    /// Same compounding scheme as FadeOutTransparentRoutine, heading toward white emission and
    /// alpha 0.5.
    /// </summary>
    IEnumerator FadeInTransparentRoutine(float duration, MeshRenderer mr)
    {
        Color origColor = Color.white;
        Color newCol = Color.white; ;

        for (float t = 0; t < duration; t += Time.deltaTime)
        {
            float value = Mathf.InverseLerp(0, duration, t);
            float eased = FadeEasing.Evaluate(value);

            for (int i = 0; i < mr.materials.Length; i++)
            {
                if (mr.materials[i].HasProperty("_EmissionColor"))
                {

                    origColor = mr.materials[i].GetColor("_EmissionColor");
                    newCol = Color.white;
                    mr.materials[i].SetColor("_EmissionColor", Color.Lerp(origColor, newCol, eased));
                }

                origColor = mr.materials[i].color;
                newCol = mr.materials[i].color;
                newCol.a = 0.5f;
                mr.materials[i].color = Color.Lerp(origColor, newCol, eased);
            }

            yield return null;
        }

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

    /// <summary>
    /// All materials lerp from the first material's _Cutoff, read once. With start 0.2 and eased
    /// 0.5, every material gets 0.6 that frame, whatever its own value was.
    /// </summary>
    IEnumerator FadeOutRoutine(float duration, MeshRenderer mr)
    {
        float start = mr.materials[0].GetFloat("_Cutoff");

        for (float t = 0; t < duration; t += Time.deltaTime)
        {
            float value = Mathf.InverseLerp(0, duration, t);
            float eased = FadeEasing.Evaluate(value);

            for (int i = 0; i < mr.materials.Length; i++)
            {
                mr.materials[i].SetFloat("_Cutoff", Mathf.Lerp(start, 1, eased));
            }

            yield return null;
        }

        // Sets _Cutoff to exactly 1 at the end, since the loop stops before t reaches duration.
        for (int i = 0; i < mr.materials.Length; i++)
        {
            mr.materials[i].SetFloat("_Cutoff", 1);
        }
    }

    /// <summary>
    /// Same as FadeOutRoutine but heading toward 0. With start 0.8 and eased 0.25, every material
    /// gets 0.6.
    /// </summary>
    IEnumerator FadeInRoutine(float duration, MeshRenderer mr)

    {
        float start = mr.materials[0].GetFloat("_Cutoff");
        for (float t = 0; t < duration; t += Time.deltaTime)
        {
            float value = Mathf.InverseLerp(0, duration, t);
            float eased = FadeEasing.Evaluate(value);

            for (int i = 0; i < mr.materials.Length; i++)
            {
                mr.materials[i].SetFloat("_Cutoff", Mathf.Lerp(start, 0, eased));
            }

            yield return null;
        }

        for (int i = 0; i < mr.materials.Length; i++)
        {
            mr.materials[i].SetFloat("_Cutoff", 0f);
        }

    }

    /// <summary>
    /// The immediate path keeps the material's RGB and sets its alpha to 0. The routine instead
    /// takes its RGB from the renderer's color.
    /// </summary>
    void FadeOutSprite(float duration, SpriteRenderer sr)
    {
        if (duration > 0)
        {
            StartCoroutine(FadeOutSpriteRoutine(duration, sr));
        }
        else
        {
            Color origColor = sr.material.color;
            origColor.a = 0;
            sr.material.color = origColor;
        }
    }

    /// <summary>
    /// The immediate path keeps the material's RGB and sets its alpha to 1.
    /// </summary>
    void FadeInSprite(float duration, SpriteRenderer sr)
    {

        if (duration > 0)
        {
            StartCoroutine(FadeInSpriteRoutine(duration, sr));
        }
        else
        {
            Color origColor = sr.material.color;
            origColor.a =1;
            sr.material.color = origColor;
        }
    }

    IEnumerator FadeOutSpriteRoutine(float duration, SpriteRenderer sr)
    {
        Color color = sr.color;

        for (float t = 0; t < duration; t += Time.deltaTime)
        {
            float value = Mathf.InverseLerp(0, duration, t);
            float eased = FadeEasing.Evaluate(value);
            color.a = Mathf.Lerp(0.1f, 0, eased);

            sr.material.color = color;

            yield return null;
        }

        // Ends at alpha 0 on the material, with the RGB copied from sr.color when the routine
        // began.
        color.a = 0;
        sr.material.color = color;

    }

    /// <summary>
    /// Alpha rises along the curve from 0 to 1, so eased 0.25 gives alpha 0.25. The loop end writes
    /// exactly 1.
    /// </summary>
    IEnumerator FadeInSpriteRoutine(float duration, SpriteRenderer sr)

    {
        Color color = sr.color;

        for (float t = 0; t < duration; t += Time.deltaTime)
        {
            float value = Mathf.InverseLerp(0, duration, t);
            float eased = FadeEasing.Evaluate(value);
            color.a = Mathf.Lerp(0f, 1, eased);

            sr.material.color = color;

            yield return null;
        }

        color.a =1;
        sr.material.color = color;
    }
}

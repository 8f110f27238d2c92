using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Evdarel
{
    /// <summary>
    /// Pushes the player's position into every child renderer whose shader name contains
    /// "DistanceAlpha", each fixed step.
    /// </summary>
    public class SharedDistanceShaderPlayerData : MonoListener
    {
        List<Renderer> rends = new List<Renderer>();
        PlayerView player = null;

        bool initialized = false;

        Camera cam = null;
        bool isDevMode = false;
        private int shaderPropID;

        // Use this for initialization
        public void Start()
        {
            Ini(false);
            UIMethods.OnSettingsChanged += onSettingsChanged;
        }

        private void OnDestroy()
        {
            UIMethods.OnSettingsChanged -= onSettingsChanged;
        }

        private void onSettingsChanged()
        {
            // Any stored value above zero counts as dev mode.
            isDevMode = BFPlayerPrefs.GetInt("devmode", 0) > 0;
        }

        public void AddRenderer(Renderer rend)
        {
            if (!rends.Contains(rend))
            {
                // Only renderers using the distance shader are tracked. Others are ignored, so
                // adding them has no effect.
                if (rend.sharedMaterial.shader.name.Contains("DistanceAlpha"))
                {
                    rends.Add(rend);
                }
            }
        }

        public void RemoveRenderer(Renderer rend)
        {
            if (rends.Contains(rend))
                rends.Remove(rend);
        }

        /// <summary>
        /// Without reIni, a second call does nothing. If there is no player yet, it returns before
        /// setting initialized, so a later call can try again.
        /// </summary>
        public void Ini(bool reIni = false)
        {
            if (!reIni)
            {
                if (initialized)
                    return;
            }

            player = GameView.Instance.Player;

            if (player == null)
                return;

            cam = Camera.main;
            isDevMode = BFPlayerPrefs.GetInt("devmode", 0) > 0;
            // The child renderers are captured here and kept with those already registered
            // through AddRenderer. Children added later must be registered through AddRenderer.
            rends = rends.Union(gameObject.GetComponentsInChildren<Renderer>()).ToList<Renderer>();
            shaderPropID = Shader.PropertyToID("_PlayerPos");
            initialized = true;
        }

        private void FixedUpdate()
        {
            if (!initialized)
                return;

            adjustPlayerPos();
        }

        private void adjustPlayerPos()
        {
            foreach (var item in rends)
            {
                if (item == null)
                    continue;

                // This writes to the shared material, so every object using that material sees the
                // same player position.
                item.sharedMaterial.SetVector(shaderPropID, player.transform.position);
            }
        }

        private void adjustCameraPos()
        {
            foreach (var item in rends)
            {
                if (item == null)
                    continue;

                item.sharedMaterial.SetVector(shaderPropID, cam.transform.position);
            }
        }
    }
}

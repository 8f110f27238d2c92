/*
 * Lets a plain object receive per-frame and game-state callbacks by subscribing its virtual
 * handlers to static events on MonoParent and GameController. A subclass overrides the handlers it
 * needs and calls the matching Register method, and one flag per event group records whether that
 * subscription is live. Teardown, or TearDownListeners directly, removes every live subscription,
 * and each Unregister does nothing when its flag is clear.
 */
using UnityEngine;
using Utils.Helpers;
using UnityEngine.Events;
using Cinemachine;
using UnityEngine.SceneManagement;
using Evdarel;

namespace Evdarel
{
    public class NonMonoListener
    {
        /// <summary>
        /// Each flag is set by its Register method and cleared by its Unregister, so teardown
        /// removes only handlers that were added.
        /// </summary>
        bool onUpdate;
        bool onFixedUpdate;
        bool onLateUpdate;
        bool onGameState;
        bool onSuperLateUpdate;

        public NonMonoListener() { }

        public virtual void Teardown()
        {
            TearDownListeners();
        }

        public void RegisterUpdate()
        {
            // The method group binds to this instance and the overriding handler, and a later -=
            // removes an equal delegate. Registering twice adds two copies while one Unregister
            // removes one, so register each group once between teardowns.
            MonoParent.OnUpdate += OnUpdate;
            onUpdate = true;
        }

        public void RegisterFixedUpdate()
        {
            MonoParent.OnFixedUpdate += OnFixedUpdate;
            onFixedUpdate = true;
        }

        public void RegisterLateUpdate()
        {
            MonoParent.OnLateUpdate += OnLateUpdate;
            onLateUpdate = true;
        }

        public void RegisterGameState()
        {
            // Both state events are added and removed together under the one flag.
            GameController.OnBeforeGameStateChange += OnBeforeGameStateChange;
            GameController.OnGameStateChanged += OnGameStateChanged;
            onGameState = true;
        }

        public void RegisterSuperLateUpdate()
        {
            MonoParent.OnSuperLateUpdate += OnSuperLateUpdate;
            onSuperLateUpdate = true;
        }

        /// <summary>
        /// Virtual so subclasses can release their own resources too; an override that skips this
        /// base call leaves the handlers on the static events.
        /// </summary>
        public virtual void TearDownListeners()
        {
            UnregisterUpdate();
            UnregisterFixedUpdate();
            UnregisterLateUpdate();
            UnregisterGameState();
            UnregisterSuperLateUpdate();
        }

        public void UnregisterUpdate()
        {
            if (onUpdate)
            {
                MonoParent.OnUpdate -= OnUpdate;
                onUpdate = false;
            }
        }

        public void UnregisterFixedUpdate()
        {
            if (onFixedUpdate)
            {
                MonoParent.OnFixedUpdate -= OnFixedUpdate;
                onFixedUpdate = false;
            }
        }

        public void UnregisterLateUpdate()
        {
            if (onLateUpdate)
            {
                MonoParent.OnLateUpdate -= OnLateUpdate;
                onLateUpdate = false;
            }
        }

        public void UnregisterGameState()
        {
            if (onGameState)
            {
                GameController.OnBeforeGameStateChange -= OnBeforeGameStateChange;
                GameController.OnGameStateChanged -= OnGameStateChanged;
                onGameState = false;
            }
        }

        public void UnregisterSuperLateUpdate()
        {
            if (onSuperLateUpdate)
            {
                MonoParent.OnSuperLateUpdate -= OnSuperLateUpdate;
                onSuperLateUpdate = false;
            }
        }

        public virtual void OnUpdate() { }
        public virtual void OnFixedUpdate() { }
        public virtual void OnLateUpdate() { }
        public virtual void OnSuperLateUpdate() { }
        public virtual void OnBeforeGameStateChange(GameController.State e) { }
        public virtual void OnGameStateChanged(GameController.State e) { }
    }
}

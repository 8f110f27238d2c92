/*
 * Controller for terminal actors. Setup defers to the base class and GoTo does nothing, so
 * terminals never move.
 */
using UnityEngine;

namespace Evdarel
{
    public class TerminalController<M> : ActorController<M> where M : TerminalModel
    {
        public override void SetUpTransform(Transform t)
        {
            base.SetUpTransform(t);
        }

        public override void GoTo(INode node, bool overrideRules = false)
        {
        }
    }
}

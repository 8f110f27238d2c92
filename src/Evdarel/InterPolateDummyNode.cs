/*
 * NodeView whose GameStart only sets up its nodes once and skips the rest of the base start.
 */
using UnityEngine;

namespace Evdarel
{
    [System.Serializable]
    public class InterPolateDummyNode : NodeView
    {
        public override void GameStart()
        {
            if (!setUp)
            {
                SetUpNodes();
            }
        }
    }
}

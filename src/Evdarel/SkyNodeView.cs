/*
 * A node view that hides its own meshes and visuals on Awake and flags its controller as a sky
 * node. On setup it links each non-null connected node, and it adds the reverse link too unless
 * the node is one-way.
 */
using UnityEngine;

namespace Evdarel
{
    public class SkyNodeView : NodeView
    {
        private MeshRendererCollector MRC;

        public override void Awake()
        {
            NoVisuals = true;
            MRC = GetComponent<MeshRendererCollector>();
            if (MRC != null)
            {
                MRC.DisableMeshes();
            }

            // Meshes are disabled and NoVisuals is set before this call, so base.Awake runs with
            // NoVisuals already true.
            base.Awake();
            Controller.IsSkyNode = true;
        }

        public override void SetUpNodes()
        {
            if (ConnectedNodes.Count > 0)
            {
                foreach (var node in this.ConnectedNodes)
                {
                    if (node != null)
                    {
                        this.ConnectNode(node);

                        if (!this.IsOneWay)
                        {
                            node.ConnectBackNode(this);
                        }
                    }
                }
            }

            setUp = true;
        }
    }
}

/*
 * Node view for objects that fades out shortly after Start and again on each game start, and draws
 * no node lines. On setup it back-links every non-null connected node, both ways unless one-way,
 * then takes its original colour from the model's Undiscovered colour.
 */
using Evdarel;
using UnityEngine;

public class ObjectNodeView : NodeView
{
    public override void Start()
    {
        base.Start();
        FadeOut(0.1f);
    }

    public override void GameStart()
    {
        base.GameStart();
        FadeOut(0.1f);
    }

    public override void UpdateNodeLines()
    {
    }

    public override void SetUpNodes()
    {
        setUp = true;
        if (this.ConnectedNodes.Count > 0)
        {
            foreach (var node in this.ConnectedNodes)
            {
                if (node != null)
                {
                    this.ConnectBackNode(node, true);
                    if (!this.IsOneWay)
                    {
                        node.ConnectBackNode(this, true);
                    }
                }
            }
        }

        originalNodeColor = runtimeModel.Undiscovered;
    }
    
}

/*
 * Holds the settings for how level nodes look, as a ScriptableObject asset. These cover materials,
 * widths, colour gradient and animation speed for the connecting and visualiser lines, a one-way
 * flag, the prefabs for the node base and its add-ons, and the colours for undiscovered and
 * discovered progress.
 */
using System;
using Debug = UnityEngine.Debug;
using UnityEngine;


namespace Evdarel {
    /// <summary>
    /// The asset menu creates these under Model/Level/Node Model, with a default file name
    /// beginning "GameModel_".
    /// </summary>
    [CreateAssetMenu(fileName = "GameModel_", menuName = "Model/Level/Node Model", order = 1)]
    public class NodeModel : BaseModel
    {
        [Header("Line Properties")]
        public Material LineMaterial;
        public Material VisualizerLineMaterialForward;
        public Material VisualizerLineMaterialBackward;
        public Gradient VisualizerLineColorGradient;
        public Vector2 VisualizedAnimationSpeed;
        public float LineWidth = 0.2f;
        public float VisualizerLineWidth = 0.4f;
        public bool IsOneWay;

        [Header("Visual Prefabs")]
        public GameObject NodeBase;
        public GameObject CheckpointAddition;
        public GameObject WarpAddition;
        public GameObject HideAddition;
        public GameObject AutoRunAddition;

        [Header("Progress Settings")]
        public Color Undiscovered;
        public Color Discovered;
    }
}

// Stand-in for Unity's post-processing stack (PostProcessVolume, PostProcessLayer and its ambient occlusion settings), keeping the values set.
namespace UnityEngine.Rendering.PostProcessing
{
	public class PostProcessVolume : MonoBehaviour
	{
	}

	public class ScalableAO
	{
		public enum Quality { Lowest, Low, Medium, High, Ultra }

		public float radius = 0.25f;
		public float intensity = 1f;
		public Quality quality = Quality.Medium;
	}

	public class AmbientOcclusion
	{
		/// <summary>Scalable ambient obscurance, or multi-scale volumetric obscurance.</summary>
		public enum Mode { SAO, MSVO }

		public bool enabled;
		public Mode mode = Mode.MSVO;
		public ScalableAO scalableAO = new ScalableAO();
	}

	public class PostProcessLayer : MonoBehaviour
	{
		public AmbientOcclusion ambientOcclusion = new AmbientOcclusion();
	}
}

// Stand-in for UILineRenderer of the Unity UI Extensions project: a UI graphic that keeps its points; nothing is drawn.
namespace UnityEngine.UI.Extensions
{
	public class UILineRenderer : MaskableGraphic
	{
		/// <summary>The line's points, in the graphic's local space. The array itself is kept, so writing into it changes the line.</summary>
		public Vector2[] Points = new Vector2[0];
	}
}

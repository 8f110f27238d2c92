// Stand-in for UnityEngine.AsyncOperation: progress set by the scene loader frame by frame.
using System;

namespace UnityEngine
{
	public class AsyncOperation : YieldInstruction
	{
		public bool allowSceneActivation { get; set; } = true;
		public float progress { get; internal set; }
		public bool isDone { get; private set; }
		public int priority { get; set; }
		public event Action<AsyncOperation> completed;

		internal void Complete()
		{
			progress = 1f;
			isDone = true;
			completed?.Invoke(this);
		}
	}
}

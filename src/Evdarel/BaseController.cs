/*
 * Holds a controller's original model and its runtime copy. Setup must run before subclasses read
 * either property.
 */
using UnityEngine;

namespace Evdarel
{
	public class BaseController<M> where M : BaseModel
	{

		protected M originalModel { get; set; }
		protected M runtimeModel { get; set; }

		public BaseController()
		{
			// empty so far
		}

		// keep for adding "Setup"-calls...
		public virtual void Setup(M _originalModel, M _runtimeModel)
		{
			originalModel = _originalModel;
			runtimeModel = _runtimeModel;
		}
	}
}

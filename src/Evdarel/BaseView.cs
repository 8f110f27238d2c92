using UnityEngine;

namespace Evdarel
{
	/// <summary>
	/// BaseView is a generic view, that should be extended for more customized logic.
	/// </summary>
	public class BaseView<M, C> : MonoListener where M : BaseModel where C : BaseController<M>, new()
	{
		//should be in every prefab
		public M Model;                         // the model is set in the editor -/ or created in code, and copied to the runtime model

		[HideInInspector]
		public M runtimeModel;                  // the model used (separated to keep the original)

		protected C Controller { get; set; }       // make accessible from within

		public virtual void Awake()
		{
			// creates new controller instance
			Controller = new C();

			// Without a model, runtimeModel and the controller's models stay unset, and subclasses
			// reading runtimeModel will throw.
			if (Model != null)
			{
				// and creates the runtime instance
				runtimeModel = Instantiate(Model);
				Controller.Setup(Model, runtimeModel);
			}
			else
			{
				Debug.Log(gameObject.name + " has no Model defined.");
			}
		}
	}
}

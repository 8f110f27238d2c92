namespace Evdarel
{
	using UnityEngine;

	/// <summary>
	/// BaseView is a generic view, that should be extended for more customized logic.
	/// </summary>
	public class BaseViewDynComp<M, C> : MonoListener where M : BaseModel, new() where C : BaseController<M>, new()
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

			// This variant always ends up with a model, creating an empty one if none was
			// assigned.
			if (Model == null)
			{
				Model = new M();
			}
			else
			{
				Debug.LogWarning("Model was already present in BaseViewDynComp. Maybe use normal BaseView instead?");
			}
			// Even a model created here is cloned, so original and runtime are always separate
			// objects.
			runtimeModel = Instantiate(Model);
			Controller.Setup(Model, runtimeModel);
		}
	}
}

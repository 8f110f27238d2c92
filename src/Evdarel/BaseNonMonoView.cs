using UnityEngine;

namespace Evdarel {
	/// <summary>
	/// BaseView is a generic view, that should be extended for more customized logic.
	/// </summary>
	public class BaseNonMonoView<M, C> : NonMonoListener where M : BaseModel, new() where C : BaseController<M>, new()
	{



		//should be in every prefab
		public M Model;                     // the model is created in code

		public C Controller { get; set; }   // make accessible from within

		/// <summary>
		/// The model is built in code and no runtime copy exists, so runtimeModel stays null in the
		/// controller.
		/// </summary>
		public BaseNonMonoView()
		{
			Model = new M();
			Controller = new C();
			Controller.Setup(Model, null);
		}


	}
}

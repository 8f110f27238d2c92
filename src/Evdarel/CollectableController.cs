/*
 * Controller for collectables, typed to any CollectableModel subtype. Setup only passes the
 * original and runtime models to BaseController.
 */
using UnityEngine;

namespace Evdarel
{
    public class CollectableController<M> :
        BaseController<M> where M : CollectableModel
    {
        #region FIELDS

        private Transform myTransform;

        private MeshRenderer myMeshRenderer;

        #endregion

        #region METHODS

        public override void Setup(M originalModel, M runtimeModel)
        {
            base.Setup(originalModel, runtimeModel);
        }

        #endregion
    }
}

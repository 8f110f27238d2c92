/*
 * Player controller for any PlayerModel type, adding nothing to ActorController.
 */
using UnityEngine;
using Utils;

namespace Evdarel {
    public class PlayerController<M> : ActorController<M> where M: PlayerModel
    {
    }
}

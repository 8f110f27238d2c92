/*
 * Controller for pushable actors, adding nothing to the generic actor controller.
 */
using CydaNix;
using UnityEngine;

namespace Evdarel
{
public class PushableController<M> : ActorController<M> where M : PushableModel
{
}
}

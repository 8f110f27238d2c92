// Level 1's pickup branch east of Node_PickupGate, and the canvases of the ability wheel (ABILITY_SCREEN) and of a
// collected ability (PICKUPINFO_SCREEN).
using System;
using System.Collections.Generic;
using System.Linq;
using Evdarel;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using State = Evdarel.GameController.State;
using Type = Evdarel.AbilityModel.AbilityTypeEnum;

static partial class Scenes
{
	public const int ActorLayer = 10;

	/// <summary>
	/// East of the gate: Node_Ability (the terminal access pickup; Terminal_Archive beside it opens only with true
	/// information), Node_Warp (warps to Node_GapFar), Node_GapNear (grappling spot: GrapplingPoint hangs over
	/// Node_GapFar), then a gap that Platform_Lift (its node Node_Lift, stops Stop_LiftNear and Stop_LiftFar) crosses,
	/// sent over by Terminal_Lift (GoNext) and back by Terminal_LiftBack (GoPrevious); past Node_GapFar the Bridge
	/// (its node Node_Bridge) turns by Terminal_Bridge (Loop) from Node_GapFar to Node_BridgeEnd. South of Node_Ability:
	/// Node_Yard (the secret pickup of the first word), then Node_CrateA (Crate_A), Node_Push and Node_CrateB (Crate_B).
	/// </summary>
	static partial void BuildLevelPickups(Level l)
	{
		l.Player.OnCollect += m => Console.WriteLine("collected: " + m.name);
		NodeView ability = l.Add("Node_Ability", l.PickupGate, Level.East);
		Pickup(l, "Pickup_TerminalAccess", ability, Content.TerminalAccessPickup);
		Terminal(l, "Terminal_Archive", ability, Content.TerminalForward, Color.white).TrueInformationModel = Content.Abilities[Type.TRUEINFORMATION];
		NodeView warp = l.Add("Node_Warp", ability, Level.East);
		NodeView near = l.Add("Node_GapNear", warp, Level.East);
		NodeView far = l.Node("Node_GapFar", near.transform.position + 4f * Level.East);
		warp.WarpNode = far;

		GameObject point = Build.Go("GrapplingPoint", l.Root, far.transform.position + 3f * Vector3.up);
		point.layer = ActorLayer;
		point.Add<BoxCollider>();
		GrapplingNode hookNode = point.Add<GrapplingNode>(g => g.LandingNode = far);
		// The grappling camera looks at the grappling point from behind the gap, the player at the left of the screen.
		GameObject grappleCam = l.AddCamera("VCam_Grapple", point.transform, new Vector3(-8f, 14f, -30f), false);
		near.gameObject.Add<GrapplingCameraChangeNodeEffect>(e => { e.GrapplingNodesToHighlight = new List<GrapplingNode> { hookNode }; e.NewCamera = grappleCam; });

		Color liftColor = new Color(1f, 0.5f, 0f);
		GameObject lift = Visual(l, "Platform_Lift", near.transform.position + Level.East, "LiftEmissive");
		NodeView onLift = l.Node("Node_Lift", lift.transform.position, null, lift.transform);
		NodeView stopNear = Stop(l, "Stop_LiftNear", lift.transform.position), stopFar = Stop(l, "Stop_LiftFar", far.transform.position + Level.West);
		MovableObjectView liftView = lift.Add<MovableObjectView>(m =>
		{
			m.Model = Content.LiftModel;
			m.StartNode = stopNear;
			m.Path = new[] { stopNear, stopFar };
			m.DynamicNodesOnMovable = new List<NodeView> { onLift };
			m.AllowedNodes = new List<NodeView> { near, far };
		});
		liftView.OnNodeReached += n => Console.WriteLine("platform: Platform_Lift at " + n.MyTransform.name);
		Terminal(l, "Terminal_Lift", near, Content.TerminalForward, liftColor).ControllingMovable.Add(liftView);
		Terminal(l, "Terminal_LiftBack", stopFar, Content.TerminalBackwards, liftColor).ControllingMovable.Add(liftView);

		GameObject bridge = Visual(l, "Bridge", far.transform.position + 2f * Level.East, "BridgeEmissive");
		bridge.transform.rotation = Quaternion.LookRotation(Level.West);
		NodeView onBridge = l.Node("Node_Bridge", bridge.transform.position + Level.West, null, bridge.transform);
		NodeView end = l.Node("Node_BridgeEnd", bridge.transform.position + 2f * Level.North);
		RotatableObjectView bridgeView = bridge.Add<RotatableObjectView>(r =>
		{
			r.Model = Content.BridgeModel;
			r.RotationLookAt = new[] { Build.Go("LookAt_West", l.Root, onBridge.transform.position).transform, Build.Go("LookAt_North", l.Root, end.transform.position).transform };
			r.DynamicNodesOnMovable = new List<NodeView> { onBridge };
			r.AllowedNodes = new List<NodeView> { far, end };
			r.OnNodeReached = new UnityEvent();
		});
		bridgeView.OnNodeReached.AddListener(() => Console.WriteLine("bridge: facing " + Mathf.RoundToInt(bridge.transform.eulerAngles.y)));
		Terminal(l, "Terminal_Bridge", far, Content.TerminalLoop, new Color(0f, 0.5f, 1f), -1f).ControllingRotatable.Add(bridgeView);

		NodeView yard = l.Add("Node_Yard", ability, Level.South);
		Pickup(l, "Pickup_Secret", yard, Content.SecretPickups[0]);
		NodeView crateA = l.Add("Node_CrateA", yard, Level.East);
		NodeView crateB = l.Add("Node_CrateB", l.Add("Node_Push", crateA, Level.East), Level.East);
		Crate(l, "Crate_A", crateA);
		Crate(l, "Crate_B", crateB);
	}

	/// <summary>An object with a mesh whose material's name says it glows (so a terminal's group colour tints it).</summary>
	static GameObject Visual(Level l, string name, Vector3 position, string material)
	{
		GameObject go = Build.Go(name, l.Root, position);
		Build.Go(name + "Mesh", go.transform).Add<MeshRenderer>(r => r.material = Build.Mat(material));
		return go;
	}

	/// <summary>A collectable on a node: walking onto the node touches its trigger.</summary>
	static void Pickup(Level l, string name, NodeView node, CollectableModel model)
	{
		GameObject go = Build.Go(name, l.Root, node.transform.position);
		MeshRenderer mesh = go.Add<MeshRenderer>(r => r.material = Build.Mat(name));
		Collider trigger = go.Add<SphereCollider>(c => c.isTrigger = true);
		go.Add<CollectableView>(c => { c.Model = model; c.myTransform = go.transform; c.myMeshRenderer = mesh; c.myCollider = trigger; c.RandomSinus = false; });
	}

	/// <summary>A stop of a platform's path: a node the player never walks to, out of the nodes' layer.</summary>
	static NodeView Stop(Level l, string name, Vector3 position)
	{
		NodeView stop = l.Node(name, position);
		stop.gameObject.layer = 0;
		stop.isUnreachable = true;
		return stop;
	}

	/// <summary>A terminal beside a node (half a step across and more than half a step north, or south for side -1),
	/// tappable on the actors' layer; its body's sixth material takes the group colour.</summary>
	static TerminalView Terminal(Level l, string name, NodeView node, TerminalModel model, Color group, float side = 1f)
	{
		GameObject go = Build.Go(name, l.Root, node.transform.position + new Vector3(2f, 0f, 2.5f * side));
		go.layer = ActorLayer;
		go.Add<BoxCollider>(c => { c.center = new Vector3(0f, 1f, 0f); c.size = new Vector3(1f, 2f, 1f); });
		Build.Go(name + "Body", go.transform).Add<MeshRenderer>(r => r.materials = new[] { "Case", "Frame", "Keys", "Light", "Screen", "Group" }.Select(m => Build.Mat(name + m)).ToArray());
		return go.Add<TerminalView>(t => { t.Model = model; t.GroupColor = group; t.ControllingMovable = new List<MovableObjectView>(); t.ControllingRotatable = new List<RotatableObjectView>(); });
	}

	/// <summary>A crate standing on a node: its trigger box meets the player walking onto the node.</summary>
	static void Crate(Level l, string name, NodeView node)
	{
		GameObject go = Build.Go(name, l.Root, node.transform.position);
		go.Add<BoxCollider>(c => { c.isTrigger = true; c.center = new Vector3(0f, 0.5f, 0f); c.size = new Vector3(1.6f, 1f, 1.6f); });
		Build.Go(name + "Body", go.transform).Add<MeshRenderer>(r => r.material = Build.Mat("Crate"));
		go.Add<PushableView>(p => { p.Model = Content.CrateModel; p.StartNode = node; }).OnNodeReached += n => Console.WriteLine("crate: " + name + " at " + n.MyTransform.name);
	}

	/// <summary>
	/// ABILITY_SCREEN: the wheel's buttons Ability_HACK ... Ability_KEYCARD (each locked by its AbilityProgressChecker
	/// until owned, its icon as child 0; the keycard only shows whether it is owned) and AbilityCloseButton.
	/// PICKUPINFO_SCREEN: the collected ability's icon and description (PickUpVisualizer), PickupContinueButton.
	/// </summary>
	static partial void BuildAbilityCanvases()
	{
		Transform p = Build.Canvas("Canvas_Abilities", State.ABILITY_SCREEN).Panel();
		UI.AllAbilityContainers = new List<AbilityProgressChecker>();
		foreach (Type type in new[] { Type.HACK, Type.DISTRACT, Type.RUN, Type.WARP, Type.CAMOUFLAGE, Type.TERMINAL_ACCESS, Type.GRAPPLINGHOOK, Type.KEYCARD })
		{
			AbilityModel model = Content.Abilities[type];
			Button button = Build.Button(p, "Ability_" + type, type == Type.KEYCARD ? (UnityAction)null : () => UI.SelectAbility(model));
			Build.Image(button.transform, "Ability_" + type + "Icon").sprite = model.AbilityIcon;
			UI.AllAbilityContainers.Add(button.gameObject.Add<AbilityProgressChecker>(c => { c.AbilityToCheck = model; c.MyButton = button; }));
		}
		Build.Button(p, "AbilityCloseButton", UI.ShowAbilities, "ABILITY_WHEEL_CLOSE");

		UICanvas info = Build.Canvas("Canvas_PickupInfo", State.PICKUPINFO_SCREEN);
		Transform q = info.Panel();
		Build.Text(q, "PickupTitle", "PICKUP_TITLE", true);
		Image holder = Build.Image(q, "AbilityHolder");
		info.gameObject.Add<PickUpVisualizer>(v =>
		{
			v.AbilityHolder = holder;
			v.AbilityIcon = Build.Image(holder.transform, "PickupIcon");
			v.MyText = Build.Text(q, "PickupDescription", "");
			v.MyTextOverlay = Build.Text(q, "PickupDescriptionOverlay", "");
			v.TransitionDuration = 0.5f;
			v.TransitionEasing = Build.Linear();
		});
		Build.Button(q, "PickupContinueButton", UI.Resume, "PICKUP_CONTINUE");
	}
}

/*
 * A pickup placed in the world that spins and bobs every frame. It takes its colour and, for
 * abilities, its icon from the runtime model that BaseView creates. When an IActor touches it, it
 * hands the model to that actor and destroys itself.
 */
namespace Evdarel
{
	using Evdarel;
	using UnityEngine;
	using System.Collections;
	using System.Collections.Generic;

	/// <summary>
	/// CollectableView
	/// A renderable type placed at a fixed position in the world, until collected.
	/// Is capable of spinning and floating ("spody" mode).
	/// Has a Collider attached, that triggers a collect event.
	/// Respawns, if the Player falls into the abyss, but only if not collected yet — otherweise the player would be blocked in theory :)
	/// </summary>
	public class CollectableView : BaseView<CollectableModel, CollectableController<CollectableModel>>, ICollectable
	{
		// componens
		public Transform myTransform;
		public MeshRenderer myMeshRenderer;
		public SpriteRenderer mySpriteRenderer;
		public Collider myCollider;

		// state variables
		private bool collected = false;

		// Model variables
		private Color myColor;


		// spawner information
		public Vector3 Rotation;

		/// <summary>
		/// When true, Awake picks a phase offset in [0, 3) seconds, so neighbouring collectables
		/// bob out of step.
		/// </summary>
		public bool RandomSinus = true;
		public float SinusAmplitude;
		public float SinusFrequency;
		/// <summary>
		/// The local position captured in Awake. Update adds the sine offset to this fixed base, so
		/// bobbing never drifts.
		/// </summary>
		private Vector3 origin;
		private Vector3 newSinusPos;
		private GameObject visual;
		private ParticleSystem myParticles;

		private float offset = 0;


		public Transform MyTransform
		{
			get
			{
				return myTransform;
			}
		}

		public MeshRenderer MyMeshRenderer
		{
			get
			{
				return myMeshRenderer;
			}
		}

		public SpriteRenderer MySpriteRenderer
		{
			get
			{
				return mySpriteRenderer;
			}
		}

		public Collider MyCollider
		{
			get
			{
				return myCollider;
			}
		}



		/// <summary>
		/// Only the y of newSinusPos is ever set, so x and z stay zero. Example: amplitude 0.5,
		/// frequency 2 and time plus offset 0.785 give sin(1.57) ≈ 1, which lifts the object 0.5
		/// above origin.
		/// </summary>
		private void Update()
		{

			transform.Rotate(Rotation * Time.deltaTime);
			newSinusPos.y = SinusAmplitude * Mathf.Sin((Time.time + offset) * SinusFrequency);
			myTransform.localPosition = origin + newSinusPos;
		}

		// Awake is called when the script instance is being loaded.
		public override void Awake()
		{
			// This must run first, because base.Awake creates runtimeModel from Model. A Model is
			// therefore required before the lines below can read runtimeModel.
			base.Awake();
			myParticles = GetComponentInChildren<ParticleSystem>();
			myColor = runtimeModel.CollectableColor;
			// Ability pickups take the ability's colour instead of the collectable's own colour.
			if (runtimeModel.CollectableType == CollectableModel.CollectableTypeEnum.ABILITY)
			{
				myColor = runtimeModel.AbilityToCollect.AbilityColor;
			}

			origin = myTransform.localPosition;


			// do some init
			if (myMeshRenderer != null)
			{
				myMeshRenderer.material.color = myColor;
				// Setting the emission colour as well keeps the glow matching the base colour.
				myMeshRenderer.material.SetColor("_EmissionColor", myColor);
			}

			if (RandomSinus)
			{
				offset = UnityEngine.Random.Range(0.0f, 3f);
			}


			if (runtimeModel.SecreteText != null)
			{
				var curScene = UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex;
				// Level scenes are indexed here as build index minus one. Destroy takes effect at
				// the end of the frame, so the rest of Awake still runs.
				if (PlayerProgress.CurrentProgress.LevelInfo[curScene - 1].FoundSecretTexts.Contains(runtimeModel.SecreteTextPosition))
				{
					Destroy(this.gameObject);
				}
			}

			visual = Resources.Load("AbilityCollectableContainer", typeof(GameObject)) as GameObject;

			// Children are cleared before the ability visual is added. Destroy is deferred, so
			// childCount stays stable during the loop.
			if (runtimeModel.AbilityToCollect != null)
			{
				for (int i = 0; i < transform.childCount; i++)
				{
					Destroy(transform.GetChild(i).gameObject);
				}

				GameObject myVisual = Instantiate(visual, transform.position, transform.rotation);
				myVisual.transform.SetParent(transform);
				myVisual.transform.localPosition = new Vector3(0.0f, 0.35f, 0.0f);

				// The loaded prefab needs at least three children. Children 1 and 2 both get the
				// icon and colour, and child 0 is left untouched.
				myVisual.transform.GetChild(1).gameObject.GetComponent<SpriteRenderer>().sprite = runtimeModel.AbilityToCollect.AbilityIcon;
				myVisual.transform.GetChild(1).gameObject.GetComponent<SpriteRenderer>().color = runtimeModel.AbilityToCollect.AbilityColor;

				myVisual.transform.GetChild(2).gameObject.GetComponent<SpriteRenderer>().sprite = runtimeModel.AbilityToCollect.AbilityIcon;
				myVisual.transform.GetChild(2).gameObject.GetComponent<SpriteRenderer>().color = runtimeModel.AbilityToCollect.AbilityColor;
			}
		}

		public override void GameStart()
		{

		}

		/// <summary>
		/// Only a hard reset restores the renderers, particles and collider. A soft reset leaves
		/// the collected state as it is.
		/// </summary>
		public override void ResetMe(bool hardReset = false)
		{
			if (hardReset)
			{
				if (myMeshRenderer != null)
				{
					myMeshRenderer.enabled = true;
				}
				if (mySpriteRenderer != null)
				{
					mySpriteRenderer.enabled = true;
				}
				if (myParticles != null)
				{
					myParticles.Play();
				}

				myCollider.enabled = true;
				collected = false;
			}

		}

		void OnDisable()
		{
		}

		void OnEnable()
		{
		}
		public void OnCollisionEnter(Collision col)
		{

			var actor = col.gameObject.GetComponent<IActor>();
			// The collected flag stops a second collect when the collision and trigger callbacks
			// both fire before the deferred Destroy runs.
			if (actor != null && !collected)
			{
				CollectMe(actor);
			}
		}

		public void OnTriggerEnter(Collider col)
		{
			var actor = col.gameObject.GetComponent<IActor>();
			if (actor != null && !collected)
			{
				CollectMe(actor);
			}
		}

		/// <summary>
		/// The collector receives the editor-assigned Model, not runtimeModel.
		/// </summary>
		public void CollectMe(IActor collector)
		{
			collected = true;

			//returns a string, but not displayed for story either
			if (runtimeModel.CollectableType == CollectableModel.CollectableTypeEnum.ABILITY)
			{
				string theText = Lang.Instance.GetText("Collected ");
				theText += Lang.Instance.GetText(runtimeModel.AbilityToCollect.AbilityName);

			}

			collector.Collect(Model);
			Destroy(gameObject);
		}

		/// <summary>
		/// Spends half of the duration rising by CollectJumpHeight and half falling, both shaped by
		/// the easing curve. Example: with duration 1, f = 0.25 gives t = 0.5 on the way up.
		/// Afterwards it hides the renderers, the collider and the particles.
		/// </summary>
		IEnumerator CollectRoutine(float duration)
		{
			Vector3 startPos = this.transform.position;
			Vector3 endPos = this.transform.position + new Vector3(0, runtimeModel.CollectJumpHeight, 0);
			// move up

			for (float f = 0; f < duration / 2.0f; f += Time.deltaTime)
			{
				float t = Mathf.InverseLerp(0, duration / 2.0f, f);
				float easedEval = runtimeModel.CollectJumpEasing.Evaluate(t);
				myTransform.position = Vector3.Lerp(startPos, endPos, easedEval);
				yield return null;
			}

			// move down
			for (float f = 0; f < duration / 2.0f; f += Time.deltaTime)
			{
				float t = Mathf.InverseLerp(0, duration / 2.0f, f);
				float easedEval = runtimeModel.CollectJumpEasing.Evaluate(t);
				myTransform.position = Vector3.Lerp(endPos, startPos, easedEval);
				yield return null;
			}

			// move back
			myTransform.position = startPos;


			if (myMeshRenderer != null)
			{
				myMeshRenderer.enabled = false;
			}
			if (mySpriteRenderer != null)
			{
				mySpriteRenderer.enabled = false;
			}

			myCollider.enabled = false;
			if (myParticles != null)
			{
				myParticles.Stop();
			}

		}
	}
}

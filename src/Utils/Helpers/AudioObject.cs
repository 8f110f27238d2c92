/*
 * Spawns a throwaway game object that carries an AudioSource routed to a given mixer group, plays
 * one clip on it, and destroys the object once playback ends. The static Create overloads build
 * the object through CreateAudioGameObject. They can pick one clip at random from an array or
 * list, and they place the object at a world point or under a parent. The static Play and
 * PlayDelayed overloads call Create and then start the sound fully 3D with no doppler. Update
 * watches the source each frame and removes the object after it has played and stopped, unless a
 * Pausable on it reports a pause.
 */
using UnityEngine;
using UnityEngine.Audio;
using Utils.Behaviours;

namespace Utils.Helpers
{
	public class AudioObject : MonoBehaviour
	{
		/// <summary>
		/// Filled in Awake from the AudioSource on the same game object; every instance method
		/// reads it, so the AudioSource must exist before this component wakes.
		/// </summary>
		public AudioSource Source { get; private set; }

		/// <summary>
		/// Start of each spawned object's name, followed by the clip name: a clip named Step gives
		/// "AudioObject Step".
		/// </summary>
		private static string prefix = "AudioObject ";

		/// <summary>
		/// Latches to true on the first frame Update sees the source playing, so an object that was
		/// created but not yet started is not destroyed for being silent.
		/// </summary>
		private bool audioStarted;

		public AudioObject()
		{
		}
		

		#region Static creators


		/// <summary>
		/// Parents the sound to the main camera with zero offset, so it follows the camera and is
		/// created 3D; this needs a camera tagged MainCamera, since Camera.main is used.
		/// </summary>
		public static AudioObject Create (AudioMixerGroup AMG, AudioClip clip)
		{
			return AudioObject.Create(AMG, clip, Camera.main.transform);
		}

		public static AudioObject Create (AudioMixerGroup AMG, AudioClip clip, Vector3 position)
		{
			// An exact zero position is taken as a 2D sound (blend 0) and any other point as 3D
			// (blend 1), so (0,0,0) gives 0 and (0,0,0.1) gives 1. The static players later call
			// Play(1f), which sets the blend to 1 either way.
			float spatial = position == Vector3.zero ? 0f : 1f;
			GameObject go = CreateAudioGameObject(AMG, clip, spatial);
			go.transform.position = position;

			return go.GetComponent<AudioObject>();
		}

		public static AudioObject Create (AudioMixerGroup AMG, AudioClip clip, Transform parent)
		{
			return Create (AMG, clip, parent, Vector3.zero);
		}

		public static AudioObject Create (AudioMixerGroup AMG, AudioClip clip, Transform parent, Vector3 offset)
		{
			GameObject go = CreateAudioGameObject(AMG, clip, 1f);
			go.transform.parent = parent;
			// The parent is assigned first and the world position set afterwards, so offset is
			// added in world space, ignoring the parent's rotation and scale: a parent at (1,0,0)
			// with offset (0,2,0) puts the sound at (1,2,0).
			go.transform.position = parent.position + offset;

			return go.GetComponent<AudioObject>();
		}


		public static AudioObject Create (AudioMixerGroup AMG, AudioClip[] clips)
		{
			if(clips.Length > 0){
				// Random.Range with int arguments excludes the upper bound, so with 3 clips the
				// index is 0, 1 or 2, each equally likely; an empty array returns null instead of
				// throwing.
				AudioClip clip = clips[Random.Range(0, clips.Length)];
				return AudioObject.Create(AMG, clip);
			}
			return null;
		}

		public static AudioObject Create (AudioMixerGroup AMG, AudioClip[] clips, Vector3 position)
		{
			if(clips.Length > 0){
				AudioClip clip = clips[Random.Range(0, clips.Length)];
				return AudioObject.Create(AMG, clip, position);
			}
			return null;
		}

		public static AudioObject Create (AudioMixerGroup AMG, AudioClip[] clips, Transform parent)
		{
			if(clips.Length > 0){
				AudioClip clip = clips[Random.Range(0, clips.Length)];
				return AudioObject.Create(AMG, clip, parent);
			}
			return null;
		}

		public static AudioObject Create (AudioMixerGroup AMG, AudioClip[] clips, Transform parent, Vector3 offset)
		{
			if(clips.Length > 0){
				AudioClip clip = clips[Random.Range(0, clips.Length)];
				return AudioObject.Create(AMG, clip, parent, offset);
			}
			return null;
		}


		public static AudioObject Create (AudioMixerGroup AMG, System.Collections.Generic.List<AudioClip> clips)
		{
			if(clips.Count > 0){
				// Same random pick as the array overloads, using Count; an empty list yields null.
				AudioClip clip = clips[Random.Range(0, clips.Count)];
				return AudioObject.Create(AMG, clip);
			}
			return null;
		}

		public static AudioObject Create (AudioMixerGroup AMG, System.Collections.Generic.List<AudioClip> clips, Vector3 position)
		{
			if(clips.Count > 0){
				AudioClip clip = clips[Random.Range(0, clips.Count)];
				return AudioObject.Create(AMG, clip, position);
			}
			return null;
		}

		public static AudioObject Create (AudioMixerGroup AMG, System.Collections.Generic.List<AudioClip> clips, Transform parent)
		{
			if(clips.Count > 0){
				AudioClip clip = clips[Random.Range(0, clips.Count)];
				return AudioObject.Create(AMG, clip, parent);
			}
			return null;
		}

		public static AudioObject Create (AudioMixerGroup AMG, System.Collections.Generic.List<AudioClip> clips, Transform parent, Vector3 offset)
		{
			if(clips.Count > 0){
				AudioClip clip = clips[Random.Range(0, clips.Count)];
				return AudioObject.Create(AMG, clip, parent, offset);
			}
			return null;
		}
				
		#endregion
		
		#region Static players
		
		public static void Play (AudioMixerGroup AMG, AudioClip clip)
		{
			AudioObject AO = AudioObject.Create(AMG, clip);
			// Create for a single clip does not return null, so there is no check here; passing 1f
			// makes the sound fully 3D, with doppler left at its default of 0.
			AO.Play(1f);
		}
		
		public static void Play (AudioMixerGroup AMG, AudioClip clip, Vector3 position)
		{
			AudioObject AO = AudioObject.Create(AMG, clip, position);
			AO.Play(1f);
		}
		
		public static void Play (AudioMixerGroup AMG, AudioClip clip, Transform parent)
		{
			AudioObject AO = AudioObject.Create(AMG, clip, parent);
			AO.Play(1f);
		}
		
		public static void Play (AudioMixerGroup AMG, AudioClip clip, Transform parent, Vector3 offset)
		{
			AudioObject AO = AudioObject.Create(AMG, clip, parent, offset);
			AO.Play(1f);
		}
		
		
		public static void Play (AudioMixerGroup AMG, AudioClip[] clips)
		{
			// Array and list overloads get null back for an empty collection, and then nothing is
			// played.
			AudioObject AO = AudioObject.Create(AMG, clips);
			if(AO != null)
				AO.Play(1f);
		}
		
		public static void Play (AudioMixerGroup AMG, AudioClip[] clips, Vector3 position)
		{
			AudioObject AO = AudioObject.Create(AMG, clips, position);
			if(AO != null)
				AO.Play(1f);
		}
		
		public static void Play (AudioMixerGroup AMG, AudioClip[] clips, Transform parent)
		{
			AudioObject AO = AudioObject.Create(AMG, clips, parent);
			if(AO != null)
				AO.Play(1f);
		}
		
		public static void Play (AudioMixerGroup AMG, AudioClip[] clips, Transform parent, Vector3 offset)
		{
			AudioObject AO = AudioObject.Create(AMG, clips, parent, offset);
			if(AO != null)
				AO.Play(1f);
		}
		
		
		public static void Play (AudioMixerGroup AMG, System.Collections.Generic.List<AudioClip> clips)
		{
			AudioObject AO = AudioObject.Create(AMG, clips);
			if(AO != null)
				AO.Play(1f);
		}
		
		public static void Play (AudioMixerGroup AMG, System.Collections.Generic.List<AudioClip> clips, Vector3 position)
		{
			AudioObject AO = AudioObject.Create(AMG, clips, position);
			if(AO != null)
				AO.Play(1f);
		}
		
		public static void Play (AudioMixerGroup AMG, System.Collections.Generic.List<AudioClip> clips, Transform parent)
		{
			AudioObject AO = AudioObject.Create(AMG, clips, parent);
			if(AO != null)
				AO.Play(1f);
		}
		
		public static void Play (AudioMixerGroup AMG, System.Collections.Generic.List<AudioClip> clips, Transform parent, Vector3 offset)
		{
			AudioObject AO = AudioObject.Create(AMG, clips, parent, offset);
			if(AO != null)
				AO.Play(1f);
		}

		#endregion


		#region Static Delayed Players
		
		public static void PlayDelayed (AudioMixerGroup AMG, AudioClip clip, float delay)
		{
			AudioObject AO = AudioObject.Create(AMG, clip);
			// The delay is passed on to AudioSource.PlayDelayed, in seconds.
			AO.PlayDelayed(delay, 1f);
		}
		
		public static void PlayDelayed (AudioMixerGroup AMG, AudioClip clip, float delay, Vector3 position)
		{
			AudioObject AO = AudioObject.Create(AMG, clip, position);
			AO.PlayDelayed(delay, 1f);
		}
		
		public static void PlayDelayed (AudioMixerGroup AMG, AudioClip clip, float delay, Transform parent)
		{
			AudioObject AO = AudioObject.Create(AMG, clip, parent);
			AO.PlayDelayed(delay, 1f);
		}
		
		public static void PlayDelayed (AudioMixerGroup AMG, AudioClip clip, float delay, Transform parent, Vector3 offset)
		{
			AudioObject AO = AudioObject.Create(AMG, clip, parent, offset);
			AO.PlayDelayed(delay, 1f);
		}
		
		
		public static void PlayDelayed (AudioMixerGroup AMG, AudioClip[] clips, float delay)
		{
			AudioObject AO = AudioObject.Create(AMG, clips);
			if(AO != null)
				AO.PlayDelayed(delay, 1f);
		}
		
		public static void PlayDelayed (AudioMixerGroup AMG, AudioClip[] clips, float delay, Vector3 position)
		{
			AudioObject AO = AudioObject.Create(AMG, clips, position);
			if(AO != null)
				AO.PlayDelayed(delay, 1f);
		}
		
		public static void PlayDelayed (AudioMixerGroup AMG, AudioClip[] clips, float delay, Transform parent)
		{
			AudioObject AO = AudioObject.Create(AMG, clips, parent);
			if(AO != null)
				AO.PlayDelayed(delay, 1f);
		}
		
		public static void PlayDelayed (AudioMixerGroup AMG, AudioClip[] clips, float delay, Transform parent, Vector3 offset)
		{
			AudioObject AO = AudioObject.Create(AMG, clips, parent, offset);
			if(AO != null)
				AO.PlayDelayed(delay, 1f);
		}
		
		
		public static void PlayDelayed (AudioMixerGroup AMG, System.Collections.Generic.List<AudioClip> clips, float delay)
		{
			AudioObject AO = AudioObject.Create(AMG, clips);
			if(AO != null)
				AO.PlayDelayed(delay, 1f);
		}
		
		public static void PlayDelayed (AudioMixerGroup AMG, System.Collections.Generic.List<AudioClip> clips, float delay, Vector3 position)
		{
			AudioObject AO = AudioObject.Create(AMG, clips, position);
			if(AO != null)
				AO.PlayDelayed(delay, 1f);
		}
		
		public static void PlayDelayed (AudioMixerGroup AMG, System.Collections.Generic.List<AudioClip> clips, float delay, Transform parent)
		{
			AudioObject AO = AudioObject.Create(AMG, clips, parent);
			if(AO != null)
				AO.PlayDelayed(delay, 1f);
		}
		
		public static void PlayDelayed (AudioMixerGroup AMG, System.Collections.Generic.List<AudioClip> clips, float delay, Transform parent, Vector3 offset)
		{
			AudioObject AO = AudioObject.Create(AMG, clips, parent, offset);
			if(AO != null)
				AO.PlayDelayed(delay, 1f);
		}
		
		#endregion


		#region Private methods


		/// <summary>
		/// Creates the audio game object.
		/// </summary>
		/// <returns>The audio game object.</returns>
		/// <param name="AMG">AMG.</param>
		/// <param name="clip">Clip.</param>
		/// <param name="spatial">Spatial Blend. (2d = 0, 3d = 1)</param>
		private static GameObject CreateAudioGameObject (AudioMixerGroup AMG, AudioClip clip, float spatial = 0f)
		{
			// The clip's name is read here, so a null clip throws before any object is created.
			GameObject go = new GameObject(prefix + clip.name);
			
			// Flagged to pause the AudioSource; Update consults this component's IsPaused before
			// destroying the object.
			go.AddComponent<Pausable>().PauseAudioSource = true;
			
			AudioSource AS = go.AddComponent<AudioSource>();
			AS.outputAudioMixerGroup = AMG;
			// Initial blend from the caller; the Play methods overwrite it.
			AS.spatialBlend = spatial;
			
			// Order matters: AddComponent runs this component's Awake at once on the active
			// object, and Awake looks up the AudioSource. The AudioSource therefore has to be
			// added first, or Source would be null and the next line would throw.
			AudioObject AO = go.AddComponent<AudioObject>();
			AO.Source.clip = clip;
			
			return go;
		}
		
		#endregion


		#region Unity methods
		
		// Use this for initialization
		public void Awake ()
		{
			Source = this.gameObject.GetComponent<AudioSource>();
		}
		
		// Update is called once per frame
		public void Update ()
		{
			if(Source.isPlaying && audioStarted == false)
				audioStarted = true;
			
			// A paused AudioSource reports isPlaying as false, so without this check a paused
			// sound would look finished and be destroyed; an object with no Pausable counts as not
			// paused.
			bool isGameNotPaused = true;
			if(this.GetComponent<Pausable>() != null)
				isGameNotPaused = !this.GetComponent<Pausable>().IsPaused;
			
			// When audio source is out, destroy object
			if(Source.isPlaying == false && audioStarted == true && isGameNotPaused == true){
				GameObject.Destroy(this.gameObject);
			}
		}
		
		#endregion


		#region Common functions
		
		/// <summary>
		/// Sets blend and doppler on the source before starting, so these defaults (3D, no doppler)
		/// replace whatever Create chose.
		/// </summary>
		public void Play (float spatialBlend = 1f, float dopplerLevel = 0f)
		{
			Source.spatialBlend = spatialBlend;
			Source.dopplerLevel = dopplerLevel;
			Source.Play();
		}
		
		public void PlayDelayed (float delay, float spatialBlend = 1f, float dopplerLevel = 0f)
		{
			Source.spatialBlend = spatialBlend;
			Source.dopplerLevel = dopplerLevel;
			Source.PlayDelayed(delay);
		}
		
		/// <summary>
		/// Destroys the object at once instead of waiting for Update to notice that playback
		/// stopped.
		/// </summary>
		public void Stop ()
		{
			Source.Stop();
			GameObject.Destroy(this.gameObject);
		}
		
		/// <summary>
		/// Hands the source to AudioHelper with the given bounds, which allows calls such as
		/// Create(...).RandomizePitch().Play().
		/// </summary>
		public AudioObject RandomizePitch (float subtract = -0.2f, float add = 0.2f)
		{
			Utils.Helpers.AudioHelper.RandomizePitch(Source, subtract, add);
			return this; // so it can chain together!
		}
		
		public AudioObject RandomizeVolume (float subtract = -0.2f, float add = 0.2f)
		{
			Utils.Helpers.AudioHelper.RandomizeVolume(Source, subtract, add);
			return this; // so it can chain together!
		}

		/// <summary>
		/// Adds another Pausable component to this object; objects made by CreateAudioGameObject
		/// already carry one.
		/// </summary>
		public AudioObject Pausable ()
		{
			this.gameObject.AddComponent<Utils.Behaviours.Pausable>();
			return this; // so it can chain together!
		}
		
		#endregion

		
	} // class	
} // namespace

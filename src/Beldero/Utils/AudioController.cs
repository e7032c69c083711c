/*
 * Plays audio clips through named groups, each holding its live sounds, and drives volume fades
 * from a persistent singleton's LateUpdate. Static Play calls get or create a group by name; the
 * group adds an AudioSource to a given GameObject or to a new child of the main camera, routes it
 * to a mixer group and keeps a Sound wrapper for it. Each LateUpdate refreshes the cached
 * listener, then every group advances its fade, pushes volume and mute onto its sounds, and
 * destroys sounds that have stopped. When the listener is destroyed, sounds with a non-negative
 * unloadFade fade to zero and are destroyed. A static mixer helper loads a mixer from Resources
 * and indexes its groups by name, and a settings asset maps clips to mixer group names that
 * override a group's default routing.
 */
using UnityEngine;
using UnityEngine.Audio;
using System.Collections.Generic;

namespace Beldero{
namespace Utils{

// simple audio controller for clip playing
[MonoBehaviourSingleton( false, true, true )]
public class AudioController : MonoBehaviourSingleton<AudioController>
{
	/// <summary>
	/// Groups are created lazily by GetGroup and are never removed here, so a group's settings
	/// persist across scene loads.
	/// </summary>
	static Dictionary<string,Group> groups = new Dictionary<string,Group>();
	/// <summary>
	/// Records whether the last search found a listener, so the unload fade fires once when that
	/// listener is destroyed rather than on every frame while none exists.
	/// </summary>
	static bool _listener_existed = false;
	static AudioListener _listener = null;
	const bool legacy_mode = true;

	static AudioListener listener {
		get {
			UpdateListener();
			return _listener;
		}
	}

	static void UpdateListener()
	{
		// A listener that still exists but is disabled starts a new search without the unload
		// fade, because the fade needs the old listener to be destroyed.
		if( !_listener || !_listener.isActiveAndEnabled )
		{
			// apply "unload fade" feature because listener was unloaded
			if( !_listener && _listener_existed ) FadeUnload();

			// try to find a new listener
			_listener = FindActiveListener();
			_listener_existed = _listener;
		}
	}

	/// <summary>
	/// Prefers an enabled listener on the main camera and otherwise falls back to
	/// SceneObjects.FirstComponent.
	/// </summary>
	static AudioListener FindActiveListener()
	{
		Camera cam = Camera.main;
		if( cam )
		{
			AudioListener listener = cam.GetComponent<AudioListener>();
			if( listener && listener.isActiveAndEnabled ) return listener;
		}
		return SceneObjects.FirstComponent<AudioListener>();
	}

	static void FadeUnload()
	{
		foreach( Group group in groups.Values )
		{
			foreach( Sound sound in group.sounds )
			{
				// A negative unloadFade opts out. The default of 0 gives a zero-duration
				// self-destructing fade, so the sound is destroyed on its next update.
				if( sound.unloadFade < 0f ) continue;
				sound.Fade( sound.unloadFade, -1f );
			}
		}
	}

	public static IEnumerable<Group> IterGroups()
	{
		return groups.Values;
	}

	/// <summary>
	/// Any new name, including a misspelt one, silently creates a new empty group.
	/// </summary>
	public static Group GetGroup( string name )
	{
		Group group = null;
		if( !groups.TryGetValue( name, out group ) ){
			group = new Group( name );
			groups[ name ] = group;
		}
		return group;
	}

	/// <summary>
	/// Gets number of sounds.
	/// </summary>

	public static int SoundsCount {
		get {
			int result = 0;
			// Counts raw list entries, so stopped sounds not yet purged by Group.Update are
			// included, unlike Find and sounds.
			foreach( Group group in groups.Values ) result += group.SoundsCount;
			return result;
		}
	}

	public static IEnumerable<Sound> Find( AudioClip clip )
	{
		foreach( Group group in groups.Values )
		foreach( Sound sound in group.Find( clip ) )
			yield return sound;
	}

	public static IEnumerable<Sound> Find( string clip_name )
	{
		foreach( Group group in groups.Values )
		foreach( Sound sound in group.Find( clip_name ) )
			yield return sound;
	}

	/// <summary>
	/// Plays on default Listener GameObject.
	/// </summary>

	public static Sound Play( string group_name, AudioClip clip,
		float speed = 1f, bool loop = false )
	{
		return GetGroup( group_name ).Play( clip, speed, loop );
	}

	/// <summary>
	/// Plays from specific GameObject.
	/// </summary>

	public static Sound Play( string group_name, GameObject gameObj, AudioClip clip,
		float speed = 1f, bool loop = false )
	{
		return GetGroup( group_name ).Play( gameObj, clip, speed, loop );
	}

	public static Sound Play( string group_name, AudioClip clip, GameObject gameObj, float spatial, 
		float speed = 1f, bool loop = false )
	{
		return GetGroup( group_name ).Play( clip, gameObj, spatial, speed, loop );
	}

	public static void StopAll()
	{
		foreach( Group group in groups.Values ) group.StopAll();
	}
	
	// fade master volume of all audio clips
	public static void FadeAll( float duration, float volume )
	{
		foreach( Group group in groups.Values ) group.FadeAll( duration, volume );
	}
	
	/// <summary>
	/// DontDestroyOnLoad keeps this object, and so its LateUpdate, running across scene loads.
	/// </summary>
	void Awake()
	{
		Instance = this;
		DontDestroyOnLoad( gameObject );
	}

	void LateUpdate()
	{
		// Extra copies skip the update so that fades advance only once per frame.
		if( this != Instance ) return;

		UpdateListener();

		foreach( Group group in groups.Values )
			group.Update();
	}

	/// <summary>
	/// Held by value in each Sound and Group. A default instance is inactive, so its Update leaves
	/// the volume alone.
	/// </summary>
	struct FadeInfo {
		public bool active;
		public bool self_destruct;
		public float time_start;
		public float duration;
		public float volume_start;
		public float volume_end;

		public void Init( float volume_start, float volume_end, float duration )
		{
			// A negative duration stores an inactive fade, which cancels a running one. A negative
			// target marks the fade self-destructing and is clamped to 0, so Fade(2, -1) from 0.8
			// goes to 0 over two seconds.
			active = duration >= 0f;
			self_destruct = volume_end < 0f;
			time_start = Time.time;
			this.duration = Mathf.Abs( duration ); // sign indicates whether the fade is active
			this.volume_start = Mathf.Clamp01( volume_start );
			this.volume_end = Mathf.Clamp01( volume_end );
		}

		// use to update volume_prop
		// returns TRUE while active
		public bool Update( ref float volume )
		{
			if( !active ) return true;

			// A zero (or near-zero) duration skips interpolation and sets volume_end at once.
			if( duration > float.Epsilon ){
				// Started at 10 with duration 2, at time 11 this is 0.5, so a fade from 0.8 to 0
				// gives 0.4.
				var time = Mathf.Clamp01( (Time.time-time_start) / duration );

				volume = Mathf.Lerp( volume_start, volume_end, time ); 

				if( time < 1f ) return true;
			}else{
				volume = volume_end;
			}

			active = false;
			// Returns false only when a self-destructing fade completes. Later calls return true
			// because active is now false.
			return !self_destruct;
		}
	}

	/// <summary>
	/// Wraps one AudioSource. The output volume is this sound's own volume times its group's
	/// volume.
	/// </summary>
	public class Sound {
		FadeInfo fade;
		float _volume = 1f;

		internal Sound( Group group,
		                AudioSource source,
		                bool owns_obj )
		{
			this.group = group;
			this.source = source;
			this.owns_obj = owns_obj;
		}

		public void Fade( float duration, float volume )
		{
			fade.Init( _volume, volume, duration );
		}

		/// <summary>
		/// The setter applies the value at once, but an active fade overwrites it during that same
		/// Update.
		/// </summary>
		public float volume {
			get { return _volume; }
			set {
				_volume = value;
				Update();
			}
		}

		public float unloadFade { get; set; }

		public AudioSource source { get; private set; }

		public Group group { get; private set; }

		/// <summary>
		/// True when the controller created the GameObject. Destroy then removes the whole object
		/// instead of only the AudioSource.
		/// </summary>
		public bool owns_obj { get; private set; }

		// unity-complaint accessors //

		public string name { get {
			if( !source ) return null;
			if( !source.clip ) return null;
			return source.clip.name;
		}}

		public AudioClip clip { get {
			if( !source ) return null;
			return source.clip;
		}}

		public bool loop {
			get { return source && source.loop; }
			set{
				if( !source ) return;
				source.loop = value;
			}
		}

		public float pitch {
			get { return source ? source.pitch : 0f; }
			set {
				if( !source ) return;
				source.pitch = value;
			}
		}

		public float time {
			get { return source ? source.time : 0f; }
			set {
				if( !source ) return;
				source.time = value;
			}
		}

		// get playback length in seconds or 0 when there is no clipe
		public float length { get {
			if( !source ) return 0f;
			if( !source.clip ) return 0f;
			return source.clip.length; }}

		public bool isPlaying { get {
			return source && source.isPlaying; }}

		public bool paused {
			get { return !source || !source.isPlaying; }
			set {
				if( !source ) return;
				// Does nothing when the source is already in the requested state.
				if( value == !source.isPlaying ) return;

				if( value ){
					source.Pause();
					// A non-playing source at sample 0 counts as stopped and would be purged by
					// Group.Update, so a pause at the start is nudged to sample 1.
					if( source.timeSamples == 0 ) source.timeSamples = 1;
				}else{
					source.UnPause();
				}
			}
		}

		/// <summary>
		/// A paused source has a nonzero position, so only a finished or never-started source reads
		/// as stopped.
		/// </summary>
		public bool stopped { get {
			if( !source ) return true;
			if( !source.clip ) return true;
			if( source.isPlaying ) return false;
			return source.timeSamples == 0;
		}}

		public static implicit operator bool( Sound sound )
		{
			return sound != null && !sound.stopped;
		}

		internal void Update()
		{
			// A destroyed sound does not advance its fade.
			if( !source ) return;

			if( fade.Update( ref _volume ) ){
				// A sound at 0.5 in a group at 0.8 plays at 0.4, and a disabled group mutes the
				// sound without changing its volume.
				source.volume = _volume * group.volume;
				source.mute = !group.enabled;
			}else{
				Destroy();
			}
		}

		public void Destroy()
		{
			if( !source ) return;
			if( owns_obj ){
				GameObject.Destroy( source.gameObject );
			}else{
				GameObject.Destroy( source );
			}
			// Clearing the reference makes later property access, Update and Destroy no-ops.
			source = null;
		}
	}

	public class Group {
		FadeInfo fade;
		float _volume = 1f;
		bool _enabled = true;
		List<Sound> _sounds = new List<Sound>();

		internal Group( string name )
		{
			this.name = name;
			// Default routing uses the mixer group with the same name, which is null if the mixer
			// has none.
			mixer_group = MageAudioMixer.GetGroup( name );
		}

		public void Fade( float duration, float volume )
		{
			fade.Init( _volume, volume, duration );
		}

		public string name { get; private set; }
		public AudioMixerGroup mixer_group { get; private set; }

		public float volume {
			get { return _volume; }
			set {
				_volume = value;
				Update();
			}
		}

		public bool enabled {
			get { return _enabled; }
			set {
				_enabled = value;
				Update();
			}
		}

		public IEnumerable<Sound> sounds { get {
			for( int i = 0; i < _sounds.Count; i++ ){
				if( _sounds[i].stopped ) continue;
				yield return _sounds[i];
			}
		}}

		public int SoundsCount { get { return _sounds.Count; }}

		public IEnumerable<Sound> Find( AudioClip clip )
		{
			for( int i = 0; i < _sounds.Count; i++ ){
				var sound = _sounds[i];
				if( sound.stopped ) continue;
				if( sound.clip != clip ) continue;
				yield return sound;
			}
		}

		public IEnumerable<Sound> Find( string clip_name )
		{
			for( int i = 0; i < _sounds.Count; i++ ){
				var sound = _sounds[i];
				if( sound.stopped ) continue;
				if( sound.name != clip_name ) continue;
				yield return sound;
			}
		}

		internal void Update()
		{
			// The return value is ignored, so a group fade to a negative volume ends at 0 without
			// destroying anything.
			fade.Update( ref _volume );

			// Iterates backwards so that RemoveAt does not shift entries that are still unvisited.
			for( int i = _sounds.Count-1; i >= 0; i-- ){
				var sound = _sounds[i];
				sound.Update();
				if( !sound.stopped ) continue;
				sound.Destroy();
				_sounds.RemoveAt( i );
			}
		}

		public Sound Play( AudioClip clip,
		                   float speed = 1f, bool loop = false )
		{
			return Play( clip, null, 0f, speed, loop );
		}

		public Sound Play( GameObject gameObj, AudioClip clip,
		                   float speed = 1f, bool loop = false )
		{
			// The sound is fully 3D when it comes from a given object, and 2D when it falls back
			// to the camera child.
			return Play( clip, gameObj, gameObj ? 1f : 0f, speed, loop );
		}

		public Sound Play( AudioClip clip,
		                   GameObject gameObj,
		                   float spatial, 
		                   float speed = 1f, bool loop = false )
		{
			// Returns null for a null clip, or when no object is given and no main camera exists.
			// Both checks come before anything is created.
			if( !clip ) return null;
			var ctrl = Instance;

			bool owns_obj = false;

			if( !gameObj ){
				var cam = Camera.main;
				if( !cam ) return null;
	
				gameObj = new GameObject( "Audio:" + clip.name );
				// Parenting at zero offset keeps the source on the camera as it moves.
				gameObj.transform.parent = cam.transform;
				gameObj.transform.localPosition = Vector3.zero;

				owns_obj = true;
			}

			var source = gameObj.AddComponent<AudioSource>();
		
			var mixer_group_name = AudioMixerGroupSettings.instance.GetAudioMixerGroupName( clip );
			// A clip mapped in the settings asset overrides the group's own mixer group. An
			// unknown name yields null, leaving the source without a mixer group.
			source.outputAudioMixerGroup = !string.IsNullOrEmpty( mixer_group_name ) ? MageAudioMixer.GetGroup( mixer_group_name ) : this.mixer_group;

			source.playOnAwake = false;
			source.spatialBlend = spatial;
			source.clip = clip;
			// A negative speed plays backwards from the last sample, so with 44100 samples
			// playback starts at 44099.
			source.timeSamples = speed >= 0f ? 0 : clip.samples-1;
			source.loop = loop;
			source.pitch = speed;
			source.Play();

			var sound = new Sound( this, source, owns_obj );
			
			_sounds.Add( sound );
			// Applies group volume and mute right away instead of waiting for the next LateUpdate.
			sound.Update();
			
			return sound;
		}

		public void StopAll()
		{
			// Destroys sounds immediately, ignoring any fades in progress.
			for( int i = 0; i < _sounds.Count; i++ ) _sounds[i].Destroy();
			_sounds.Clear();
		}

		// fade master volume of all sounds in the group (by default out, then they are destroyed)
		public void FadeAll( float duration, float volume = -1f )
		{
			// The default target of -1 fades every sound to zero and then destroys it.
			for( int i = 0; i < _sounds.Count; i++ ) _sounds[i].Fade( duration, volume );
		}
	}
}

/// <summary>
/// Loads one mixer from Resources on first use and caches its groups by name.
/// </summary>
public static class MageAudioMixer
{
	private static string resource_path = "AudioMixers/MageAudioMixer";

	private static UnityEngine.Object mixer_controller = null;

	private static AudioMixer _mixer;
	public static AudioMixer mixer {
		get {
			Init();
			return _mixer;
		}
	}
	private static Dictionary<string, AudioMixerGroup> groups = new Dictionary<string, AudioMixerGroup>();

	private static void Init()
	{
		// When the load fails, mixer_controller stays null, so the load is retried on every later
		// call.
		if( mixer_controller != null ){
			return;
		}

		mixer_controller = Resources.Load( resource_path );

		if( !mixer_controller ){
			return;
		}

		_mixer = mixer_controller as AudioMixer;

		// An empty sub-path lists the mixer's groups. The first group with a given name wins and
		// later duplicates are only logged.
		foreach( var group in _mixer.FindMatchingGroups( string.Empty ) )
		{
			if( groups.ContainsKey( group.name ) )
			{
				Debug.LogError( "Audio mixer groups must have unique names".AddTime());
			}
			else
			{
				groups.Add( group.name, group );
			}
		}
	}

	public static AudioMixerGroup GetGroup( string name )
	{
		Init();
		AudioMixerGroup group;
		// Unknown names return null rather than throwing.
		return groups.TryGetValue( name, out group ) ? group : null;
	}

    public static bool ClearFloat( string name )
    {
		return mixer.ClearFloat( name );
	}

	// get exposed property
	// convert it from dB to linear? (0..1), [@level] will be 0-1, linear value used for volume

	public static bool GetFloat( string name, out float value, bool convert_dB = false )
	{
		var res = mixer.GetFloat( name, out value );

		if( convert_dB ) value = dB_to_lin( value );

		return res;
	}

	// set exposed property
	// accept linear (0..1) property and convert it to dB

	public static bool SetFloat( string name, float value, bool convert_dB = false )
	{
		if( convert_dB ) value = lin_to_dB( value );

		return mixer.SetFloat( name, value );
	}

	private static float lin_to_dB( float v )
	{
		// 0.5 maps to about -6.02 dB. Zero or negative input is floored at -144 dB, because the
		// log of zero is negative infinity.
		return v > 0f ? 20f*Mathf.Log10( v ) : -144f;
	}

	private static float dB_to_lin( float v )
	{
		// -6.02 dB maps back to about 0.5, while -144 dB gives about 6.3e-8 rather than exactly 0.
		return Mathf.Pow( 10f, v/20f );
	}
}

// ScriptableObject with methods to find a specific AudioMixerGroup by
// name string, AudioClip or AudioSource.
[CreateAssetMenu(menuName = "Mage/Sound settings/Audio Mixer Settings", fileName = "AudioMixerGroupSettings")]
public class AudioMixerGroupSettings : ScriptableObject
{

	private static AudioMixerGroupSettings _instance;

	/// <summary>
	/// Not serialized, and rebuilt from audioGroups in OnEnable.
	/// </summary>
	[System.NonSerialized]
	private Dictionary<AudioClip, string> _clipsToGroupName = new Dictionary<AudioClip, string>();

	[UnityEngine.HideInInspector]
	[UnityEngine.SerializeField]
	private LabeledAudioClipGroup[] audioGroups;

	// objects of this struct are serialized with AudioMixerGroupSettings
	[System.Serializable]
	public struct LabeledAudioClipGroup
	{
		public string groupName;
		public AudioClip[] clips;
	}

	public static AudioMixerGroupSettings instance
	{
		get
		{
			// if the instance is missing, try to load it from resources 
			if( _instance == null ){
				// Loading is retried on every access while the result stays null.
				_instance = MgUnityHelper.CreateFromResources<AudioMixerGroupSettings>( "AudioMixers/", "AudioMixerGroupSettings", ".asset" );
			}

			return _instance;
		}
	}

	/// <summary>
	/// Finds the name of the mixer group by the audio clip.
	/// </summary>
	/// <returns>The name of the audio mixer group.</returns>
	/// <param name="audioClip">Audio clip.</param>
	public string GetAudioMixerGroupName( AudioClip audioClip )
	{
		string groupName;
		// Unmapped clips return null, so Group.Play falls back to the group's own mixer group.
		return _clipsToGroupName.TryGetValue( audioClip, out groupName ) ? groupName : null;
	}

	// the method fills _clipsToGroup 
	private void InitMapData()
	{
		if( this.audioGroups == null ) return;
		_clipsToGroupName.Clear();

		for( int i = 0; i < this.audioGroups.Length; i++ )
		{
			// 1. create array of AudioClips which we don't want to skip
			var groupName = this.audioGroups[ i ].groupName;
			var listOfAudioClips = this.audioGroups[ i ].clips ;
			if (listOfAudioClips == null) continue;
	
			// 2. fill dictionary
			for( int j = 0; j < listOfAudioClips.Length; j++ )
				if( listOfAudioClips[ j ] != null && ! _clipsToGroupName.ContainsKey( listOfAudioClips[ j ] ) )
					_clipsToGroupName.Add( listOfAudioClips[ j ], groupName );
		}
	}

	/// <summary>
	/// Rebuilds the clip map whenever the asset is enabled, including after it is loaded.
	/// </summary>
	void OnEnable()
	{
		InitMapData();
	}
}
}
}

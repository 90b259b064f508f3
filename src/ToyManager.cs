using UnityEngine;

/// <summary>
/// The toy's sounds, played to the toy through the speaker.
/// </summary>
public class ToyManager : MonoBehaviour
{
	public enum SoundEnum
	{
		StoryStage,
	}

	static ToyManager _instance;

	public static ToyManager Instance
	{
		get
		{
			if (_instance == null)
			{
				GameObject go = new GameObject("ToyManager");
				DontDestroyOnLoad(go);
				_instance = go.AddComponent<ToyManager>();
			}
			return _instance;
		}
	}

	/// <summary>Plays the sound's clip (a silent placeholder: the sound files are not part of this code).</summary>
	public void playSound(SoundEnum sound)
	{
		AudioSource source = GetComponent<AudioSource>();
		if (source == null)
		{
			source = gameObject.AddComponent<AudioSource>();
		}
		source.PlayOneShot(AudioClip.Create(sound.ToString(), 4410, 1, 44100, false, false));
	}
}

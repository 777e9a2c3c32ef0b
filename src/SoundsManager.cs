using UnityEngine;

/// <summary>
/// Per-scene singleton that plays the game's sounds; the motor and the reverse-steer sound loop on
/// sources of their own until stopped.
/// </summary>
public class SoundsManager : MonoBehaviour
{
	public enum sounds { arranque, motor, bocina, marchatras, boost }

	public static SoundsManager Instance;

	/// <summary>
	/// One clip per sound, in the order of the sounds enum.
	/// </summary>
	public AudioClip[] clips;
	public AudioClip alarm;

	private AudioSource source;
	private AudioSource motorSource;
	private AudioSource marchaSource;

	void Awake()
	{
		Instance = this;
		source = gameObject.AddComponent<AudioSource>();
		motorSource = gameObject.AddComponent<AudioSource>();
		motorSource.loop = true;
		marchaSource = gameObject.AddComponent<AudioSource>();
		marchaSource.loop = true;
	}

	public void PlaySound(sounds sound, float volume = 1f)
	{
		switch (sound)
		{
			case sounds.motor:
				PlayLoop(motorSource, clips[(int)sound], volume);
				break;
			case sounds.marchatras:
				PlayLoop(marchaSource, clips[(int)sound], volume);
				break;
			default:
				source.PlayOneShot(clips[(int)sound], volume);
				break;
		}
	}

	void PlayLoop(AudioSource loopSource, AudioClip clip, float volume)
	{
		loopSource.clip = clip;
		loopSource.volume = volume;
		loopSource.Play();
	}

	public void StopMotor()
	{
		motorSource.Stop();
	}

	public void StopMarcha()
	{
		marchaSource.Stop();
	}

	public void PlayAlarm()
	{
		source.PlayOneShot(alarm);
	}
}

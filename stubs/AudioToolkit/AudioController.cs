// Stand-in for the audio toolkit's AudioController: keeps which sounds play and the category
// volumes (there is no sound device).
using System.Collections.Generic;

public class AudioController : UnityEngine.MonoBehaviour
{
	public static HashSet<string> playing = new HashSet<string>();
	public static Dictionary<string, float> categoryVolumes = new Dictionary<string, float>();

	public static void Play(string audioID)
	{
		playing.Add(audioID);
	}

	public static void Stop(string audioID)
	{
		playing.Remove(audioID);
	}

	public static bool IsPlaying(string audioID) => playing.Contains(audioID);

	public static void SetCategoryVolume(string name, float volume)
	{
		categoryVolumes[name] = volume;
	}
}

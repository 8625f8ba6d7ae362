// Stand-in for UnityEngine.Audio: the mixer and its snapshots. There is no sound device; a transition is
// written to the log. Not Unity's code.
namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        public void TransitionToSnapshots(AudioMixerSnapshot[] snapshots, float[] weights, float timeToReach)
        {
            string names = string.Join(", ", System.Array.ConvertAll(snapshots, s => s == null ? "null" : s.name));
            EngineHost.log("mixer: " + names);
        }
    }

    public class AudioMixerSnapshot : Object
    {
    }
}

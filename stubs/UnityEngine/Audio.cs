// Stand-in for UnityEngine.Audio: the mixer and its snapshots. There is no sound device; a transition is
// written to the log and remembered. Not Unity's code.
namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        public AudioMixerSnapshot[] current = new AudioMixerSnapshot[0];
        public void TransitionToSnapshots(AudioMixerSnapshot[] snapshots, float[] weights, float timeToReach)
        {
            current = (AudioMixerSnapshot[])snapshots.Clone();
            string names = string.Join(", ", System.Array.ConvertAll(snapshots, s => s == null ? "null" : s.name));
            EngineHost.log("mixer: " + names);
        }
        public AudioMixerSnapshot FindSnapshot(string name) { return new AudioMixerSnapshot { name = name }; }
    }

    public class AudioMixerSnapshot : Object
    {
        public void TransitionTo(float timeToReach) { EngineHost.log("mixer: " + name); }
    }

    public class AudioMixerGroup : Object { }
}

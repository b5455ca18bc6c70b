// Stand-in for Unity's Animator: no animation is sampled; it records the state last asked to play.
namespace UnityEngine
{
    public class Animator : Behaviour
    {
        /// <summary>Host view: the state name last passed to Play.</summary>
        [field: System.NonSerialized] public string playedState { get; private set; }

        public void Play(string stateName) => playedState = stateName;

        /// <summary>Ends recorder playback mode, which the stand-in has none of: the state stays as it is.</summary>
        public void StopPlayback()
        {
        }
    }
}

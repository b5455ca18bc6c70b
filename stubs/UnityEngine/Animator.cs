// Stand-in for Unity's Animator: no animation is sampled; it records the state last asked to play.
namespace UnityEngine
{
    public class Animator : Behaviour
    {
        /// <summary>Host view: the state name last passed to Play.</summary>
        [field: System.NonSerialized] public string playedState { get; private set; }

        public void Play(string stateName) => playedState = stateName;

        /// <summary>Plays the state from the given normalized time (1 is its end); nothing is sampled.</summary>
        public void Play(string stateName, int layer, float normalizedTime) => playedState = stateName;
    }
}

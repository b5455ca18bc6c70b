/*
 * Declares four parameterless hooks for turn and full-turn starts and ends.
 */
namespace Architecture
{
    public interface ITurnTickAbleBuff
    {
        void OnTurnStart();
        void OnTurnEnd();
        void OnFullTurnStart();
        void OnFullTurnEnd();
    }
}

/*
 * Four cover states: two settled ones and two transitional ones that sit between them.
 */
namespace Architecture.SceneManagement
{
    public enum LoadingSceneCoverState
    {
        UNCOVERED,
        COVERING,
        COVERED,
        UNCOVERING
    }
}

namespace Architecture.SceneManagement
{
    public enum LoadingSceneType
    {
        INSTANT, // no loadingscene, just switch scenes
        /// <summary>
        /// COVERED switches behind a loading cover, using LoadingSceneCoverState.
        /// </summary>
        COVERED
    }
}

public enum GameStatus
{
    Menu,
    Playing,
    Retry,
    Completed
}

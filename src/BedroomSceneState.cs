/// <summary>
/// Static flags shared by bedroom scripts, cleared by Reset at intro start.
/// </summary>
public static class BedroomSceneState
{
    public static bool IntroFinished = false;
    public static bool Note8Read = false;

    public static void Reset()
    {
        IntroFinished = false;
        Note8Read = false;
    }
}

/*
 * Holds a single stage number for the dark corridor that only moves forward. Triggers raise it
 * through SetStage and query thresholds: 1 for the noise, 3 for the caretaker reveal and 4 for the
 * chase.
 */
using UnityEngine;

public class DarkCorridorSequenceController : MonoBehaviour
{
    public static DarkCorridorSequenceController Instance;

    [Header("Current Stage")]
    [SerializeField] private int stage = 0;

    private void Awake()
    {
        Instance = this;
        stage = 0;

        Debug.Log("DarkCorridorSequenceController created. Stage = 0");
    }

    public int GetStage()
    {
        return stage;
    }

    public void SetStage(int newStage)
    {
        // Equal or lower requests are logged and dropped, so a repeated or late SetStage(1) cannot
        // undo stage 3.
        if (newStage <= stage)
        {
            Debug.Log(
                "Stage was NOT changed. Current: " +
                stage +
                ", requested: " +
                newStage
            );

            return;
        }

        stage = newStage;

        Debug.Log("DarkCorridor stage changed to: " + stage);
    }

    public bool CanPlayNoise()
    {
        return stage >= 1;
    }

    public bool CanRevealCaretaker()
    {
        return stage >= 3;
    }

    public bool IsChaseStarted()
    {
        return stage >= 4;
    }
}

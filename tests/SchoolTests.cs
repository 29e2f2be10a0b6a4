/*
 * Plays the school corridor and the dark corridor with scripted input, checking dialogue, fades,
 * scene loads and the dark corridor's stage counter on DarkCorridorSequenceController. The intro
 * and locked exit lead to stage 1, the noise to stage 3 and the caretaker reveal to stage 4, while
 * triggers entered too early only log and stay armed. ReachStage3 replays that path with
 * teleports, so the caretaker, drop and sprite tests start with the noise already done. Zone
 * triggers fire on entry through PutPlayerAt, while doors wait for E or F after their line.
 */
using UnityEngine;
using Xunit;

/// <summary>The school corridor and the dark corridor.</summary>
public class SchoolTests : GameTest
{
    /// <summary>
    /// Expression-bodied, so the singleton is read again on every access and follows the controller
    /// of the scene that is currently loaded.
    /// </summary>
    private static DarkCorridorSequenceController Sequence => DarkCorridorSequenceController.Instance;

    private static void LoadScene(string scene)
    {
        Load(scene);
        // Lets a short stretch of play pass after the load before the test acts.
        Play("wait 0.1");
    }


    /// <summary>Plays the dark corridor up to stage 3: intro line, locked exit, noise.</summary>
    private static void ReachStage3()
    {
        LoadScene("DarkCorridor");
        // The intro line appears within about 3 s and is closed with two E presses.
        Play("wait 3", "E E");
        // x -6 is the locked exit, whose line moves the stage to 1; x 1 is the noise, whose line
        // moves it to 3.
        PutPlayerAt(-6f);
        Play("E", "wait 4", "E E");
        PutPlayerAt(1f);
        Play("wait 1", "E", "wait 3", "E");
    }

    [Fact]
    public void SchoolLines_OnEntryOnce_ForBothTriggers()
    {
        LoadScene("SchoolCorridor");
        // Adds a zone carrying the math-door line trigger, so both entry lines can be checked.
        Scenes.Zone("MathDoorLine", 0f, -0.7f, 0.2f, 1f).AddComponent<SchoolMathDoorDialogueTrigger>();

        Play("hold RightArrow 0.5", "wait 3");
        Assert.Equal("Plush Bear: Here we are. The maths classroom is down the corridor.", Text);
        // Leaving and re-entering the first zone does not show its line again.
        Play("E", "hold LeftArrow 0.5", "hold RightArrow 0.5");
        Assert.False(Dialogue.dialogueBox.activeSelf);

        PutPlayerAt(0f);
        Play("wait 3");
        Assert.Equal("Plush Bear: We’re not late, don’t be scared. Go on, inside.", Text);
        Play("E");
        // Stepping out and back into the second zone also leaves the box closed, so that line
        // fires once too.
        PutPlayerAt(-1f);
        PutPlayerAt(0f);
        Assert.False(Dialogue.dialogueBox.activeSelf);
    }

    [Fact]
    public void MathDoor_EAfterTheLine_FadesPlaysTheLessonWakesUpAndLoadsTheDarkCorridor()
    {
        LoadScene("SchoolCorridor");
        SchoolMathDoorTrigger door = Find<SchoolMathDoorTrigger>();
        // x 1 is at the door; the door only responds to E once its line has been shown.
        PutPlayerAt(1f);
        Play("E", "wait 3");
        Assert.Equal("Plush Bear: We’re not late, don’t be scared. Go on, inside.", Text);
        Assert.Equal(0f, door.lessonFadeCanvasGroup.alpha);

        // These presses close the line and enter: movement stops and the lesson fade reaches full
        // black in about 1.5 s, with the noise playing.
        Play("E", "E", "wait 0.5");
        Assert.False(door.playerMovement.enabled);
        Assert.Equal(0.5f, door.lessonFadeCanvasGroup.alpha, 0.05f);
        Play("wait 1");
        Assert.Equal(1f, door.lessonFadeCanvasGroup.alpha);
        Assert.True(door.lessonNoiseAudio.isPlaying);
        // The noise stops within a further 2.7 s, and the wake-up line follows.
        Play("wait 2.7");
        Assert.False(door.lessonNoiseAudio.isPlaying);
        Play("wait 4");
        Assert.Equal("Plush Bear: Anna. Psst, Annelin. Wake up! I think we fell asleep...", Text);
        // After the wake-up lines are closed, the dark corridor loads between 0.4 and 0.6 s later.
        Play("E", "wait 4", "E", "wait 0.4");
        Assert.Equal("SchoolCorridor", Scene);
        Play("wait 0.2");
        Assert.Equal("DarkCorridor", Scene);
    }

    [Fact]
    public void ClassDoor_FWithNoiseAndAWakeUpLineThatTimesOut_ClosesTheBoxAndLoadsAnyway()
    {
        LoadScene("SchoolCorridor");
        SchoolMathDoorEnterTrigger door = Find<SchoolMathDoorEnterTrigger>();
        PutPlayerAt(3f);
        // F before the line has no effect; after the line is closed with E, F fades to black in
        // about 1.1 s with the noise playing.
        Play("F", "wait 3");
        Assert.Equal(0f, door.fadeCanvasGroup.alpha);
        Play("E", "F", "wait 1.1");
        Assert.Equal(1f, door.fadeCanvasGroup.alpha);
        Assert.True(door.lessonNoiseAudio.isPlaying);

        Play("wait 4");
        Assert.StartsWith("Plush Bear: Anna.", Text);
        // Left without input, the wake-up line times out, closes the box, logs, and the next scene
        // loads anyway.
        Play("wait 5");
        Assert.False(Dialogue.dialogueBox.activeSelf);
        Assert.Contains("Wake up dialogue timeout. Loading next scene anyway.", logs);
        Play("wait 1");
        Assert.Equal("DarkCorridor", Scene);
    }

    [Fact]
    public void ClassDoor_ASceneNotInTheBuildOnlyLogs()
    {
        LoadScene("SchoolCorridor");
        SchoolMathDoorEnterTrigger door = Find<SchoolMathDoorEnterTrigger>();
        door.nextSceneName = "Nowhere";
        // Turning off the wake-up line and the noise leaves just the load, which only logs for a
        // scene that is not in the build.
        door.showWakeUpDialogue = false;
        door.useLessonNoise = false;
        PutPlayerAt(3f);
        Play("wait 3", "E", "F", "wait 2");
        Assert.Equal("SchoolCorridor", Scene);
        Assert.Contains("Scene not found or not enabled in Build Settings: Nowhere", logs);
    }

    [Fact]
    public void SceneChanges_FadeFromBlackOnStart_TheEntranceKeyFadesAndLoadsOnce()
    {
        Load("SchoolCorridor");
        SceneFadeController fade = Find<SceneFadeController>();
        // The start fade from black is about half done at 0.5 s and clear by 1.1 s, and it blocks
        // raycasts until it is clear.
        Play("wait 0.5");
        Assert.Equal(0.5f, fade.fadeCanvasGroup.alpha, 0.05f);
        Assert.True(fade.fadeCanvasGroup.blocksRaycasts);
        Play("wait 0.6");
        Assert.Equal(0f, fade.fadeCanvasGroup.alpha);
        Assert.False(fade.fadeCanvasGroup.blocksRaycasts);

        // x -3.8 is the entrance; E there disables movement and starts the fade out.
        PutPlayerAt(-3.8f);
        Assert.Equal("SchoolCorridor", Scene);
        Play("E", "wait 0.5");
        Assert.False(Find<PlayerMovement>().enabled);
        Assert.Equal(0.5f, fade.fadeCanvasGroup.alpha, 0.05f);
        // A second load request made during that fade is ignored, so the entrance's target,
        // Street, is what loads.
        fade.LoadSceneWithFade("DarkCorridor");
        Play("wait 0.6");
        Assert.Equal("Street", Scene);
    }

    [Fact]
    public void SceneChanges_CorridorEndLoadsOnEntry_InstantBlackHoldsThenLoads_ASecondRequestIgnored()
    {
        LoadScene("SchoolCorridor");
        UniversalSceneTransitionTrigger end = Find<UniversalSceneTransitionTrigger>();
        // x 4.5 fires on entry: movement off, half faded at 0.4 s, and Street loaded by 1 s.
        PutPlayerAt(4.5f);
        Assert.False(Find<PlayerMovement>().enabled);
        Play("wait 0.4");
        Assert.Equal(0.5f, end.fadeCanvasGroup.alpha, 0.05f);
        Play("wait 0.6");
        Assert.Equal("Street", Scene);

        LoadScene("SchoolCorridor");
        SceneFadeController fade = Find<SceneFadeController>();
        // InstantBlackThenLoadScene sets alpha to 1 at once and holds before loading. The Bedroom
        // request that follows is ignored, and DarkCorridor loads between 0.4 and 0.6 s later.
        Play("wait 1", "call SceneFade InstantBlackThenLoadScene DarkCorridor 0.5");
        Assert.Equal(1f, fade.fadeCanvasGroup.alpha);
        Play("call SceneFade InstantBlackThenLoadScene Bedroom 0");
        Play("wait 0.4");
        Assert.Equal("SchoolCorridor", Scene);
        Play("wait 0.2");
        Assert.Equal("DarkCorridor", Scene);
    }

    [Fact]
    public void CorridorProgress_IntroLine_LockedExitToStage1_NoiseToStage3()
    {
        Load("DarkCorridor");
        DarkCorridorIntro intro = Find<DarkCorridorIntro>();
        // The intro fade is about half done after 0.75 s of walking and clear by 2 s, so the
        // player can walk while it runs.
        Play("hold LeftArrow 0.75");
        Assert.Equal(0.5f, intro.fadeCanvasGroup.alpha, 0.05f);
        Play("hold LeftArrow 0.25", "E", "wait 1");
        Assert.Equal(0f, intro.fadeCanvasGroup.alpha);
        Assert.True(Dialogue.dialogueBox.activeSelf);
        Play("E");
        Assert.StartsWith("Plush Bear: Nobody even woke us up... and it’s already dark outside.", Text);
        Play("E");

        // The locked exit plays the door sound and opens a line, and the stage moves from 0 to 1
        // only once that line is closed.
        PutPlayerAt(-6f);
        Play("E");
        Assert.True(Find<DarkCorridorLockedExitTrigger>().lockedDoorAudio.isPlaying);
        Assert.StartsWith("P", Text);
        Assert.Equal(0, Sequence.GetStage());
        Play("wait 4", "E E");
        Assert.Equal(1, Sequence.GetStage());
        Play("E");
        Assert.False(Dialogue.dialogueBox.activeSelf);

        // The noise plays on entry without opening a box; its line comes after a pause, and
        // closing it sets stage 3.
        PutPlayerAt(1f);
        Assert.True(Find<DarkCorridorNoiseTrigger>().strangeNoiseAudio.isPlaying);
        Assert.False(Dialogue.dialogueBox.activeSelf);
        Play("wait 1", "E", "wait 3");
        Assert.Equal("Plush Bear: ...Don’t be scared, it’s all right. Keep going.", Text);
        Play("E");
        Assert.Equal(3, Sequence.GetStage());
    }

    [Fact]
    public void CorridorProgress_NoiseIgnoredBeforeStage1AndArmedForLater_TheStageNeverGoesDown()
    {
        LoadScene("DarkCorridor");
        Play("wait 3", "E E");
        // At stage 0 the noise trigger logs and stays silent but remains armed, so after stepping
        // out and setting stage 1, re-entering plays it.
        PutPlayerAt(1f);
        Assert.False(Find<DarkCorridorNoiseTrigger>().strangeNoiseAudio.isPlaying);
        Assert.Contains("Noise trigger ignored. Stage is too early.", logs);

        PutPlayerAt(0f);
        Sequence.SetStage(1);
        PutPlayerAt(1f);
        Assert.True(Find<DarkCorridorNoiseTrigger>().strangeNoiseAudio.isPlaying);

        // SetStage only moves forward: asking for 2 after 3 is refused and logged.
        Sequence.SetStage(3);
        Sequence.SetStage(2);
        Sequence.SetStage(3);
        Assert.Equal(3, Sequence.GetStage());
        Assert.Contains("Stage was NOT changed. Current: 3, requested: 2", logs);
    }

    [Fact]
    public void CaretakerReveal_ShowsTheMonsterPansTheCamera_ThenTheChaseClosesToOneUnit()
    {
        ReachStage3();
        DarkCorridorCaretakerReveal reveal = Find<DarkCorridorCaretakerReveal>();
        GameObject monster = reveal.monsterObject;
        Assert.False(monster.activeSelf);

        // Entering x 3 at stage 3 stops the player, shows the monster pointing at (0.5, -0.7) and
        // takes the camera off follow, starting from x 0.5.
        PutPlayerAt(3f);
        Assert.False(Find<PlayerMovement>().enabled);
        Assert.True(monster.activeSelf);
        Assert.Equal(new Vector2(0.5f, -0.7f), (Vector2)monster.transform.position);
        Assert.True(reveal.monsterAnimator.GetBool("Point"));
        Assert.Equal(0.5f, Camera.main.transform.position.x);
        Assert.False(reveal.cameraFollowScript.enabled);

        // The camera pans to x 3 within 1.2 s. Closing the line sets stage 4, gives control back
        // and starts the run.
        Play("wait 1.2");
        Assert.Equal(3f, Camera.main.transform.position.x, 0.01f);
        Play("wait 4", "E E");
        Assert.Equal(4, Sequence.GetStage());
        Assert.True(Find<PlayerMovement>().enabled);
        Assert.True(reveal.monsterAnimator.GetBool("Run"));

        // After 15 s the chase has closed to one unit left of the player.
        Play("wait 15");
        Assert.Equal(Player.position.x - 1f, monster.transform.position.x, 0.01f);
    }

    [Fact]
    public void Caretaker_IgnoredBeforeStage3_ChaseNeverNearerThanTheMinimum_NoTriggerOnlyLogs()
    {
        LoadScene("DarkCorridor");
        DarkCorridorCaretakerReveal reveal = Find<DarkCorridorCaretakerReveal>();
        // An empty controller has no parameters, so the Point and Run triggers are missing, which
        // is only logged.
        reveal.monsterAnimator.runtimeAnimatorController = new RuntimeAnimatorController();
        Play("wait 3", "E E");
        PutPlayerAt(3f);
        Assert.False(reveal.monsterObject.activeSelf);
        Assert.Contains("Caretaker trigger ignored. Stage is too early.", logs);

        // Stepping out and setting stage 3 lets re-entry fire the reveal.
        PutPlayerAt(2f);
        Sequence.SetStage(3);
        PutPlayerAt(3f);
        Play("wait 1.2", "E E");
        Assert.Contains("CaretakerReveal: в Animator нет Trigger 'Point'.", logs);
        Assert.Contains("FakeChase: в Animator нет Trigger 'Run'.", logs);

        // Walking left toward the monster never brings it closer than one unit: its x stays at or
        // below the player's x minus 1.
        Play("wait 3", "hold LeftArrow 1.5");
        Assert.True(reveal.monsterObject.transform.position.x <= Player.position.x - 1f + 0.0001f);
    }

    [Fact]
    public void TheDrop_StopsPlayerAndChase_FlashesTheLine_TheMonsterGrabs_BlackThenBedroom()
    {
        ReachStage3();
        DarkCorridorDropStopTrigger drop = Find<DarkCorridorDropStopTrigger>();
        PutPlayerAt(3f);
        Play("wait 1.2", "E E");
        // x 6.8 is the drop: movement and the chase stop, and a line is up 0.6 s later.
        PutPlayerAt(6.8f);
        Assert.False(Find<PlayerMovement>().enabled);
        Assert.False(drop.chaseScript.chaseActive);
        Play("wait 0.6");
        Assert.StartsWith("Plush Bear: St", Dialogue.textDisplay.text);
        Assert.True(Dialogue.dialogueBox.activeSelf);

        // By 1.3 s the box is closed and the monster is placed 0.85 units left of the player with
        // the kill sound. The screen is black by 1.5 s and Bedroom loads by 2.5 s.
        Play("wait 0.7");
        Assert.False(Dialogue.dialogueBox.activeSelf);
        Assert.Equal(Player.position.x - 0.85f, drop.monster.position.x, 0.001f);
        Assert.True(drop.killAudio.isPlaying);
        Play("wait 0.2");
        Assert.Equal(1f, drop.fadeCanvasGroup.alpha);
        Play("wait 1");
        Assert.Equal("Bedroom", Scene);
    }

    [Fact]
    public void MonsterFrames_IdleLoopsAfterTheReveal_PointingOnceThenIdle_RunningLoops_AttackHolds_Stop()
    {
        ReachStage3();
        PutPlayerAt(3f);
        DarkCorridorMonsterSpriteAnimator frames = Find<DarkCorridorMonsterSpriteAnimator>();
        SpriteRenderer sprite = frames.spriteRenderer;
        Assert.True(sprite.enabled);
        // After the reveal the sprite draws at order 999 on the idle loop: Idle2 at 0.15 s, then
        // back to Idle1 by 0.27 s.
        Assert.Equal(999, sprite.sortingOrder);
        Assert.Equal("Idle1", sprite.sprite.name);
        Play("wait 0.15");
        Assert.Equal("Idle2", sprite.sprite.name);
        Play("wait 0.12");
        Assert.Equal("Idle1", sprite.sprite.name);

        // Pointing plays once, reaching Point2 by 0.08 s, and then falls back to idle.
        Play("call Caretaker_Sprite PlayPointing");
        Assert.Equal("Point1", sprite.sprite.name);
        Play("wait 0.08");
        Assert.Equal("Point2", sprite.sprite.name);
        Play("wait 0.1");
        Assert.Equal("Idle1", sprite.sprite.name);

        // Running loops, so after two 0.08 s steps it is back on Run1.
        Play("call Caretaker_Sprite PlayRunning", "wait 0.08", "wait 0.08");
        Assert.Equal("Run1", sprite.sprite.name);

        // Attack stays on its last frame, Attack2.
        Play("call Caretaker_Sprite PlayAttack", "wait 1");
        Assert.Equal("Attack2", sprite.sprite.name);

        // StopAnimation right after PlayIdle leaves the first idle frame on screen.
        Play("call Caretaker_Sprite PlayIdle", "call Caretaker_Sprite StopAnimation", "wait 0.5");
        Assert.Equal("Idle1", sprite.sprite.name);

        frames.idleFrames = null;
        Play("call Caretaker_Sprite PlayRunning", "call Caretaker_Sprite PlayIdle", "wait 0.2");
        Assert.Equal("Point1", sprite.sprite.name);
    }
}

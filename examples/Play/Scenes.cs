/*
 * Builds every scene of the build in code. Register pairs each name in BuildOrder with the builder
 * method at the same index and hands both to EngineHost.AddScene; when a scene loads, its builder
 * creates the GameObjects and fills the public fields of the game's scripts. The small helpers
 * (Obj, Zone, Text, Img, Fade, Animated, Blank) make the pieces, and Player, HomeDialogue,
 * StreetDialogue, MainCamera and Follow assemble the sets several scenes share. Program depends on
 * the names and tags chosen here: it finds the player by the tag "Player", buttons such as "Yes"
 * by name, and fades by CanvasGroup alpha or by "Fade" in an image's name.
 */
using System;
using LivingRoom;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The build's scenes, built in code in place of scene files: the objects, components and inspector
/// values the scripts expect. Sprites and sounds are blank placeholders.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// The order is load-bearing: Register matches each name to the builder at the same index, and
    /// Program loads BuildOrder[0], "Intro", when no scene is named as an argument.
    /// </summary>
    public static readonly string[] BuildOrder =
    {
        "Intro", "Corridor", "LivingRoom", "Street", "SchoolCorridor", "DarkCorridor", "Bedroom", "Credits", "EndOfTheDemo",
        "LivingRoomDemo"
    };

    /// <summary>
    /// Adds every scene once; a second call finds "Intro" already loadable and returns before
    /// adding duplicates.
    /// </summary>
    public static void Register()
    {
        if (Application.CanStreamedLevelBeLoaded("Intro"))
            return;

        // Must stay aligned with BuildOrder entry for entry. Credits and EndOfTheDemo, at indexes
        // 7 and 8, get Empty and load with no objects. If this array were shorter than BuildOrder,
        // the loop would throw IndexOutOfRangeException partway through registration.
        Action[] builders = { Intro, Corridor, LivingRoom, Street, SchoolCorridor, DarkCorridor, Bedroom, Empty, Empty, LivingRoomDemo };
        for (int i = 0; i < BuildOrder.Length; i++)
            EngineHost.AddScene(BuildOrder[i], builders[i]);
    }

    // ---- Scene 0: the opening cutscene ----

    static void Intro()
    {
        IntroCutscene cutscene = Obj("IntroCutscene").AddComponent<IntroCutscene>();
        cutscene.dialogueBox = Obj("DialogueBox");
        // The text and the portrait are children of the dialogue box, so switching the box off
        // hides both.
        cutscene.textDisplay = Text("IntroText", cutscene.dialogueBox);
        cutscene.portraitImage = Img("Portrait", cutscene.dialogueBox);
        // The fader has no parent, so it is a root object, and Program.Screen reports it as a fade
        // because its name contains "Fade" and it has no CanvasGroup.
        cutscene.fader = Img("Fader", null);
        cutscene.fader.color = Color.black;
        // Two sentences and two speaker names, entry for entry; textColors and portraits have one
        // entry each.
        cutscene.sentences = new[] { "Annelin! Annelin, wake up, the alarm is ringing!", "Mm... five more minutes, Teddy..." };
        cutscene.characterNames = new[] { "Plush Bear", "Annelin" };
        cutscene.nameColors = new[] { new Color(1f, 0.6f, 0.2f), new Color(0.6f, 0.8f, 1f) };
        cutscene.textColors = new[] { Color.white };
        cutscene.portraits = new[] { Blank("BearPortrait") };
        // The alarm source is set to volume 0.8 and started while the scene is built, not by the
        // cutscene.
        cutscene.alarmSource = Obj("Alarm").AddComponent<AudioSource>();
        cutscene.alarmSource.volume = 0.8f;
        cutscene.alarmSource.Play();
    }

    // ---- Scene 1: the home corridor tutorial ----

    static void Corridor()
    {
        // The player starts just left of the dresser at x -2.3.
        PlayerMovement player = Player(-2.866f, -0.358f);
        HomeDialogue();
        Sprite bear = Blank("BearPortrait");

        Obj("TutorialController").AddComponent<TutorialController>().bearPortrait = bear;

        GrandmaPopup grandma = Obj("Grandma").AddComponent<GrandmaPopup>();
        grandma.cloudObject = Obj("GrandmaCloud");
        grandma.textDisplay = Text("GrandmaText", grandma.cloudObject);

        // One black fader Image is shared by CorridorIntro and DoorExit, so both work on the same
        // screen cover.
        Image fader = Img("Fader", null);
        fader.color = Color.black;

        CorridorIntro intro = Obj("CorridorIntro").AddComponent<CorridorIntro>();
        intro.fader = fader;
        intro.playerObject = player.gameObject;
        intro.movementScript = player;
        intro.jumpScript = player.GetComponent<PlayerFakeJump>();
        intro.animator = player.animator;

        // The dresser's trigger spans y -0.981 to -0.581 and is tagged "Platform"; the keys sit at
        // y -0.45, just above its top.
        Zone("Dresser", -2.3f, -0.781f, 0.6f, 0.4f).tag = "Platform";
        Obj("Keys", -2.3f, -0.45f).AddComponent<KeyItem>();

        DoorExit door = Zone("Door", 1.5f, -0.781f, 0.5f, 0.6f).AddComponent<DoorExit>();
        door.fader = fader;
    }

    // ---- Scene 2: the living room ----

    static void LivingRoom()
    {
        PlayerMovement player = Player(-1.2f, -0.6f);
        // Player puts the Animator on the Player_Sprite child, so this is the sprite object, not
        // the root.
        GameObject sprite = player.animator.gameObject;
        sprite.AddComponent<PlayerDamageEffect>();
        DepthScaling depth = player.gameObject.AddComponent<DepthScaling>();
        depth.playerSpriteTransform = sprite.transform;
        depth.baselineY = -0.6f;

        // The camera starts at x -0.686, which is also follow.minX, and follow.maxX 2.343 is the
        // father's x.
        Camera camera = MainCamera(-0.686f, 0.157f);
        CameraFollow follow = camera.gameObject.AddComponent<CameraFollow>();
        follow.player = player.transform;
        follow.minX = -0.686f;
        follow.maxX = 2.343f;
        CameraDepthZoom zoom = camera.gameObject.AddComponent<CameraDepthZoom>();
        zoom.playerRoot = player.transform;
        zoom.baselineY = -0.6f;

        HomeDialogue();
        StreetDialogue();

        GameObject door = Obj("LivingRoomDoor", 4.5f, -0.6f);
        GameObject human = Obj("Father_Human", 2.343f, -0.5f);
        human.AddComponent<SpriteRenderer>();
        // Father_Monster stands on Father_Human's exact position and, unlike him, has a 0.8 by 0.6
        // trigger zone.
        GameObject monster = Zone("Father_Monster", 2.343f, -0.5f, 0.8f, 0.6f);
        monster.AddComponent<SpriteRenderer>();
        Animator monsterAnimator = Animated(monster, ("Bite", AnimatorControllerParameterType.Trigger));
        monster.AddComponent<MonsterAI>();
        // The bite's safe point is the door object at x 4.5.
        monster.AddComponent<BiteTrigger>().safeZonePoint = door.transform;

        LivingRoomIntro intro = Obj("LivingRoomIntro").AddComponent<LivingRoomIntro>();
        intro.mainCamera = camera;
        intro.playerMove = player;
        intro.bearPortrait = Blank("BearPortrait");
        intro.fatherHuman = human;
        intro.fatherMonster = monster;
        intro.monsterAnimator = monsterAnimator;
        intro.followScript = follow;
        intro.zoomScript = zoom;
        // BiteFade starts at alpha 0, fully clear.
        intro.fadeCanvasGroup = Fade("BiteFade", 0f);
        intro.respawnPoint = Obj("RespawnPoint", -1.5f, -0.6f).transform;
        intro.sfxSource = Obj("Sfx").AddComponent<AudioSource>();
        intro.biteSound = new AudioClip { name = "Bite" };

        PlayerStatsUI stats = Obj("PlayerStatsUI").AddComponent<PlayerStatsUI>();
        // Three heart images, each a root object.
        stats.heartImages = new[] { Img("Heart1", null), Img("Heart2", null), Img("Heart3", null) };
        stats.ui1Full = Blank("HeartFull");
        stats.ui2Damaged = Blank("HeartDamaged");
        stats.sanityFillImage = Img("SanityFill", null);

        // The letter template is a child of Prefabs, and deactivating Prefabs afterwards leaves
        // the template inactive in the hierarchy.
        GameObject prefabs = Obj("Prefabs");
        GameObject letter = Obj("Letter", 0f, 0f, prefabs);
        letter.AddComponent<TextMeshProUGUI>();
        letter.AddComponent<PanicLetter>();
        prefabs.SetActive(false);

        CalmDownManager calm = Obj("CalmDownManager").AddComponent<CalmDownManager>();
        calm.letterPrefab = letter;
        calm.container = Obj("LetterContainer").transform;
        calm.timerText = Text("TimerText", null);
        // The timer text is built hidden.
        calm.timerText.gameObject.SetActive(false);

        GameObject cabinet = Zone("Cabinet", 0.2f, -0.6f, 0.6f, 0.4f);
        cabinet.tag = "Platform";
        cabinet.AddComponent<CabinetTrigger>();
        Zone("Table", 1.2f, -0.6f, 0.6f, 0.4f).tag = "Platform";

        // The lava zone is centred at x 0.5 and 8 wide, covering x -3.5 to 4.5 and y -1.2 to 0; it
        // starts inactive and is handed to ImaginationManager.
        GameObject lava = Zone("Lava", 0.5f, -0.6f, 8f, 1.2f);
        lava.AddComponent<LavaDamage>();
        lava.SetActive(false);

        ImaginationManager imagination = Obj("ImaginationManager").AddComponent<ImaginationManager>();
        imagination.lavaObject = lava;
        imagination.monster = monster;

        HugTutorialManager hug = Obj("HugTutorial").AddComponent<HugTutorialManager>();
        hug.finalFadeScreen = Fade("FinalFade", 0f);
        hug.doorPrompt = Obj("DoorPrompt");
        // The prompt's text is set to "F" before the prompt object is switched off.
        Text("DoorPromptText", hug.doorPrompt).text = "F";
        hug.doorPrompt.SetActive(false);

        Zone("LivingRoomNote", -2.0f, -0.6f, 0.4f, 0.4f).AddComponent<LivingRoomNotePickup>();
    }

    // ---- Scene 3: the street ----

    static void Street()
    {
        // The player starts at x -3.5, half a unit left of the StreetLines trigger at -3.0.
        PlayerMovement player = Player(-3.5f, -0.675f);
        // Camera X is clamped between -3 and 3.
        Follow(player, -3f, 3f);
        StreetDialogue();
        Sprite bear = Blank("BearPortrait");

        StreetSimpleDialogueTrigger lines = Zone("StreetLines", -3.0f, -0.675f, 0.2f, 0.6f).AddComponent<StreetSimpleDialogueTrigger>();
        lines.speakerSprite = bear;
        lines.lines = new[] { "Plush Bear: Off to school we go! Stay on the pavement, Annelin." };
        // The road trigger, 10 wide and 0.4 high at y -1.3, covers y -1.5 to -1.1, below the
        // pavement line at y -0.675.
        Zone("Road", 0f, -1.3f, 10f, 0.4f).AddComponent<StreetRoadTrigger>().plushBearSprite = bear;

        GameObject cat = Obj("Cat", -1.0f, -0.6f);
        // Sorting order 486 puts the cat below the player sprite, which Player sets to 488.
        cat.AddComponent<SpriteRenderer>().sortingOrder = 486;
        Zone("CatSortingZone", -1.0f, -0.6f, 0.8f, 0.5f).AddComponent<CatSortingZone>();

        // The choice trigger at x -1.6 comes before the cat at -1.0, and the blocker stands past
        // the cat at -0.6.
        StreetCatChoiceTrigger choice = Zone("CatChoice", -1.6f, -0.675f, 0.2f, 0.6f).AddComponent<StreetCatChoiceTrigger>();
        choice.plushBearSprite = bear;
        choice.catBlocker = Obj("CatBlocker", -0.6f, -0.675f);

        Zone("StreetNote", 0.3f, -0.675f, 0.4f, 0.6f).AddComponent<StreetNotePickup>();
        GameObject note = Zone("Note", 1.0f, -0.675f, 0.4f, 0.6f);
        note.AddComponent<SpriteRenderer>();
        note.AddComponent<Pickup>();

        StreetLeftSceneTrigger exit = Zone("StreetExit", 2.5f, -0.675f, 0.4f, 1f).AddComponent<StreetLeftSceneTrigger>();
        exit.borderRight = Obj("BorderRight", 2.8f, -0.675f);
        // This trigger gets the black Image of the fade object rather than its CanvasGroup.
        exit.fadeScreen = Fade("StreetFade", 0f).GetComponent<Image>();
    }

    // ---- Scene 4: the school corridor ----

    static void SchoolCorridor()
    {
        PlayerMovement player = Player(-3f, -0.7f);
        Follow(player, -3f, 3f);
        StreetDialogue();
        Sprite bear = Blank("BearPortrait");

        // SchoolFade starts opaque (alpha 1) as a child of SceneFade, whose controller is set to
        // fade from black on start.
        GameObject fade = Obj("SceneFade");
        Fade("SchoolFade", 1f).transform.SetParent(fade.transform);
        fade.AddComponent<SceneFadeController>().fadeFromBlackOnStart = true;

        // The entrance at the left edge leads back to Street, but only when the interact key is
        // used.
        SceneExitTrigger back = Zone("SchoolEntrance", -3.8f, -0.7f, 0.4f, 1f).AddComponent<SceneExitTrigger>();
        back.nextSceneName = "Street";
        back.requireInteractKey = true;

        SchoolDialogueTrigger lines = Zone("SchoolLines", -2.5f, -0.7f, 0.2f, 1f).AddComponent<SchoolDialogueTrigger>();
        lines.speakerSprite = bear;
        lines.lines = new[] { "Plush Bear: Here we are. The maths classroom is down the corridor." };

        SchoolMathDoorTrigger mathDoor = Zone("MathDoor", 1.0f, -0.7f, 0.4f, 1f).AddComponent<SchoolMathDoorTrigger>();
        mathDoor.plushBearSprite = bear;
        mathDoor.lessonFadeCanvasGroup = Fade("LessonFade", 0f);
        mathDoor.lessonNoiseAudio = Obj("LessonNoise").AddComponent<AudioSource>();

        SchoolMathDoorEnterTrigger otherDoor = Zone("ClassDoor", 3.0f, -0.7f, 0.4f, 1f).AddComponent<SchoolMathDoorEnterTrigger>();
        otherDoor.plushBearSprite = bear;
        otherDoor.fadeCanvasGroup = Fade("ClassFade", 0f);
        otherDoor.lessonNoiseAudio = Obj("ClassNoise").AddComponent<AudioSource>();
        otherDoor.useLessonNoise = true;
        otherDoor.showWakeUpDialogue = true;

        // The corridor's far end also returns to Street, through its own fade group.
        UniversalSceneTransitionTrigger end = Zone("CorridorEnd", 4.5f, -0.7f, 0.4f, 1f).AddComponent<UniversalSceneTransitionTrigger>();
        end.nextSceneName = "Street";
        end.fadeCanvasGroup = Fade("CorridorEndFade", 0f);
    }

    // ---- Scene 5: the dark corridor ----

    static void DarkCorridor()
    {
        PlayerMovement player = Player(-1.5f, -0.7f);
        // This Follow range, -4 to 8, is kept because the caretaker reveal takes over this camera
        // script.
        CameraFollow follow = Follow(player, -4f, 8f);
        StreetDialogue();
        Sprite bear = Blank("BearPortrait");

        Obj("SequenceController").AddComponent<DarkCorridorSequenceController>();
        DarkCorridorIntro intro = Obj("DarkCorridorIntro").AddComponent<DarkCorridorIntro>();
        intro.plushBearSprite = bear;
        // CorridorFade starts opaque.
        intro.fadeCanvasGroup = Fade("CorridorFade", 1f);

        // Far enough that a player walking straight there meets the intro's line first.
        GameObject locked = Zone("LockedExit", -6.0f, -0.7f, 0.4f, 1f);
        // The locked door's sound plays from an AudioSource on the trigger object itself.
        DarkCorridorLockedExitTrigger lockedExit = locked.AddComponent<DarkCorridorLockedExitTrigger>();
        lockedExit.plushBearSprite = bear;
        lockedExit.lockedDoorAudio = locked.AddComponent<AudioSource>();

        GameObject noise = Zone("StrangeNoise", 1.0f, -0.7f, 0.2f, 1f);
        DarkCorridorNoiseTrigger noiseTrigger = noise.AddComponent<DarkCorridorNoiseTrigger>();
        noiseTrigger.plushBearSprite = bear;
        noiseTrigger.strangeNoiseAudio = noise.AddComponent<AudioSource>();

        // The caretaker is a root with its sprite as a child at local (0, 0); moving the root
        // moves the sprite.
        GameObject monster = Obj("Caretaker", 0f, -0.7f);
        GameObject monsterSprite = Obj("Caretaker_Sprite", 0f, 0f, monster);
        monsterSprite.AddComponent<SpriteRenderer>();
        // One Animator with Point and Run triggers, shared by the chase, the reveal and the drop
        // trigger below.
        Animator monsterAnimator = Animated(monsterSprite, ("Point", AnimatorControllerParameterType.Trigger), ("Run", AnimatorControllerParameterType.Trigger));
        DarkCorridorMonsterSpriteAnimator frames = monsterSprite.AddComponent<DarkCorridorMonsterSpriteAnimator>();
        frames.idleFrames = new[] { Blank("Idle1"), Blank("Idle2") };
        frames.pointingFrames = new[] { Blank("Point1"), Blank("Point2") };
        frames.runningFrames = new[] { Blank("Run1"), Blank("Run2") };
        frames.attackFrames = new[] { Blank("Attack1"), Blank("Attack2") };

        DarkCorridorFakeChase chase = Obj("Chase").AddComponent<DarkCorridorFakeChase>();
        chase.monster = monster.transform;
        chase.monsterAnimator = monsterAnimator;

        // The reveal trigger at x 3.0 lies past the noise trigger at 1.0, and the caretaker is
        // placed at spawn point x 0.5.
        GameObject reveal = Zone("CaretakerReveal", 3.0f, -0.7f, 0.2f, 1f);
        DarkCorridorCaretakerReveal caretaker = reveal.AddComponent<DarkCorridorCaretakerReveal>();
        caretaker.plushBearSprite = bear;
        caretaker.cameraFollowScript = follow;
        caretaker.monsterCameraPoint = Obj("MonsterCameraPoint", 0.5f, 0f).transform;
        caretaker.playerCameraPoint = Obj("PlayerCameraPoint", 3.0f, 0f).transform;
        caretaker.monsterObject = monster;
        caretaker.monsterSpawnPoint = Obj("MonsterSpawn", 0.5f, -0.7f).transform;
        caretaker.monsterAnimator = monsterAnimator;
        caretaker.doorOpenAudio = reveal.AddComponent<AudioSource>();
        caretaker.chaseScript = chase;

        // The drop trigger at x 7.0 lies inside the camera's maxX of 8.
        GameObject drop = Zone("Drop", 7.0f, -0.7f, 0.2f, 1f);
        DarkCorridorDropStopTrigger dropStop = drop.AddComponent<DarkCorridorDropStopTrigger>();
        dropStop.plushBearSprite = bear;
        dropStop.monster = monster.transform;
        dropStop.monsterAnimator = monsterAnimator;
        dropStop.chaseScript = chase;
        dropStop.fadeCanvasGroup = Fade("DropFade", 0f);
        dropStop.killAudio = drop.AddComponent<AudioSource>();
    }

    // ---- Scene 6: the bedroom ----

    static void Bedroom()
    {
        // The player and the cat both start at (0, -0.7).
        PlayerMovement player = Player(0f, -0.7f);
        StreetDialogue();

        GameObject cat = Zone("CatBedroom", 0f, -0.7f, 0.6f, 0.6f);
        cat.AddComponent<SpriteRenderer>();
        // The meow sound plays from an AudioSource on the cat itself.
        cat.AddComponent<BedroomCatInteraction>().meowAudio = cat.AddComponent<AudioSource>();

        BedroomIntroController intro = Obj("BedroomIntro").AddComponent<BedroomIntroController>();
        intro.mrsRoseSprite = Blank("MrsRosePortrait");
        intro.annelinSprite = Blank("AnnelinPortrait");
        intro.mrsRoseObject = Obj("MrsRose", 0.8f, -0.6f);
        intro.annelinInBedObject = Obj("AnnelinInBed", -1.5f, -0.5f);
        intro.playerObject = player.gameObject;
        intro.catBedroomObject = cat;
        intro.catBedroomSpawnPoint = Obj("CatSpawn", -2.0f, -0.7f).transform;
        intro.standingNearBedPosition = Obj("StandingNearBed", -1.0f, -0.7f).transform;
        // BedroomFade starts opaque.
        intro.fadeCanvasGroup = Fade("BedroomFade", 1f);

        GameObject note = Zone("Note8", 1.0f, -0.7f, 0.4f, 0.6f);
        note.AddComponent<SpriteRenderer>();
        BedroomNote8Pickup pickup = note.AddComponent<BedroomNote8Pickup>();
        pickup.noteSprite = Blank("NotePortrait");
        // The pickup shares the intro's Annelin Sprite instance, not a new blank.
        pickup.annelinSprite = intro.annelinSprite;

        // The player is switched off while the intro runs, so the door and the sorting get their links here.
        BedroomEndDoorTrigger door = Zone("BedroomDoor", 2.5f, -0.7f, 0.4f, 1f).AddComponent<BedroomEndDoorTrigger>();
        // EndFade starts clear, at alpha 0.
        door.fadeCanvasGroup = Fade("EndFade", 0f);
        door.playerRoot = player.transform;
        door.playerMovement = player;
        door.playerJump = player.GetComponent<PlayerFakeJump>();
        door.playerAnimator = player.animator;

        PlayerCatSorting sorting = Obj("PlayerCatSorting").AddComponent<PlayerCatSorting>();
        sorting.playerRoot = player.transform;
        // The renderer to sort is Player_Sprite's, since Player put the SpriteRenderer on that
        // child.
        sorting.playerRenderer = player.animator.GetComponent<SpriteRenderer>();
        sorting.catTransform = cat.transform;
    }

    /// <summary>
    /// Builder for scenes that load with no objects.
    /// </summary>
    static void Empty()
    {
    }

    // ---- Scene 9: the older living room, its reveal and the world switch ----

    static void LivingRoomDemo()
    {
        // No CameraFollow is added here, so the camera keeps its starting position.
        PlayerMovement player = Player(-1.2f, -0.6f);
        Camera camera = MainCamera(-0.686f, 0.157f);
        HomeDialogue();

        GameObject human = Obj("Father_Human", 2.343f, -0.5f);
        human.AddComponent<SpriteRenderer>();
        // Unlike the LivingRoom scene, this Father_Monster is a plain object with no trigger
        // collider.
        GameObject monster = Obj("Father_Monster", 2.343f, -0.5f);
        monster.AddComponent<SpriteRenderer>();

        LivingRoomController controller = Obj("LivingRoomController").AddComponent<LivingRoomController>();
        controller.mainCamera = camera;
        controller.playerMove = player;
        controller.fatherHuman = human;
        controller.fatherMonster = monster;
        controller.monsterAnimator = Animated(monster, ("Bite", AnimatorControllerParameterType.Trigger));
        controller.bearPortrait = Blank("BearPortrait");
        controller.audioSource = Obj("Sfx").AddComponent<AudioSource>();
        controller.biteSound = new AudioClip { name = "Bite" };

        WorldTransitionManager worlds = Obj("WorldTransition").AddComponent<WorldTransitionManager>();
        worlds.flashCanvasGroup = Fade("Flash", 0f);
        worlds.normalWorld = Obj("NormalWorld");
        worlds.imaginationWorld = Obj("ImaginationWorld");
        // The MonsterAI goes on the father-monster object here, and the world manager keeps the
        // reference.
        worlds.monsterAI = monster.AddComponent<MonsterAI>();
    }

    // ---- Pieces several scenes share ----

    /// <summary>Player_Root (tag Player, collider, body, walking and jumping) with its sprite child.</summary>
    static PlayerMovement Player(float x, float y)
    {
        // The "Player" tag is how Program.Screen and MonsterAI find this object.
        GameObject root = Obj("Player_Root", x, y);
        root.tag = "Player";
        // A non-trigger 0.3 by 0.2 box at the feet, unlike the trigger boxes that Zone makes.
        root.AddComponent<BoxCollider2D>().size = new Vector2(0.3f, 0.2f);
        PlayerMovement movement = root.AddComponent<PlayerMovement>();
        PlayerFakeJump jump = root.AddComponent<PlayerFakeJump>();

        GameObject sprite = Obj("Player_Sprite", 0f, 0f, root);
        sprite.AddComponent<SpriteRenderer>().sortingOrder = 488;
        // The controller carries only these six parameters: two floats, three bools and one
        // trigger.
        movement.animator = Animated(sprite,
            ("Speed", AnimatorControllerParameterType.Float), ("LastX", AnimatorControllerParameterType.Float),
            ("IsWalking", AnimatorControllerParameterType.Bool), ("isPanicking", AnimatorControllerParameterType.Bool),
            ("isHugging", AnimatorControllerParameterType.Bool), ("PetCat", AnimatorControllerParameterType.Trigger));
        // The jump moves the sprite child, so the root and its collider stay where they are.
        jump.spriteTransform = sprite.transform;
        return movement;
    }

    static void HomeDialogue()
    {
        // Every call makes a new set of objects with the same names, so call it at most once per
        // scene.
        DialogueManager dialogue = Obj("DialogueManager").AddComponent<DialogueManager>();
        dialogue.dialogueBox = Obj("DialogueBox");
        dialogue.textDisplay = Text("DialogueText", dialogue.dialogueBox);
        dialogue.portraitImage = Img("DialogueImage", dialogue.dialogueBox);
    }

    static void StreetDialogue()
    {
        StreetDialogueManager dialogue = Obj("StreetDialogueManager").AddComponent<StreetDialogueManager>();
        dialogue.dialogueBox = Obj("StreetDialogueBox");
        dialogue.textDisplay = Text("StreetDialogueText", dialogue.dialogueBox);
        dialogue.portraitImage = Img("StreetPortrait", dialogue.dialogueBox);
        dialogue.choicePanel = Obj("ChoicePanel");
        // Named "Yes" and "No" so that Program's click step can find them with GameObject.Find,
        // which only finds active objects.
        dialogue.yesButton = Obj("Yes", 0f, 0f, dialogue.choicePanel).AddComponent<Button>();
        dialogue.noButton = Obj("No", 0f, 0f, dialogue.choicePanel).AddComponent<Button>();
    }

    static Camera MainCamera(float x, float y)
    {
        GameObject go = Obj("Main Camera");
        // The MainCamera tag is what Camera.main looks for.
        go.tag = "MainCamera";
        // z -10 keeps the camera in front of the z 0 plane on which Obj places everything.
        go.transform.position = new Vector3(x, y, -10f);
        Camera camera = go.AddComponent<Camera>();
        camera.orthographic = true;
        // orthographicSize is half the visible height, here 1.38662 units.
        camera.orthographicSize = 1.38662f;
        return camera;
    }

    static CameraFollow Follow(PlayerMovement player, float minX, float maxX)
    {
        // Each call makes a new camera at the player's x and y 0; in Street that is (-3.5, 0,
        // -10), before follow clamps it to minX -3.
        CameraFollow follow = MainCamera(player.transform.position.x, 0f).gameObject.AddComponent<CameraFollow>();
        follow.player = player.transform;
        follow.minX = minX;
        follow.maxX = maxX;
        follow.fixedY = 0f;
        return follow;
    }

    public static GameObject Obj(string name, float x = 0f, float y = 0f, GameObject parent = null)
    {
        GameObject go = new GameObject(name);
        // worldPositionStays false, then localPosition, so x and y are relative to the parent;
        // with no parent they are world coordinates.
        if (parent != null) go.transform.SetParent(parent.transform, false);
        go.transform.localPosition = new Vector3(x, y, 0f);
        return go;
    }

    /// <summary>An object with a trigger collider of the given size around its position.</summary>
    public static GameObject Zone(string name, float x, float y, float width, float height)
    {
        // The box is centred on the object: a 0.4-wide zone at x 1.0 covers x 0.8 to 1.2.
        GameObject go = Obj(name, x, y);
        BoxCollider2D box = go.AddComponent<BoxCollider2D>();
        box.isTrigger = true;
        box.size = new Vector2(width, height);
        return go;
    }

    static TextMeshProUGUI Text(string name, GameObject parent)
    {
        // A TextMeshProUGUI on a new child at the parent's origin, or on a new root object when
        // the parent is null.
        return Obj(name, 0f, 0f, parent).AddComponent<TextMeshProUGUI>();
    }

    static Image Img(string name, GameObject parent)
    {
        // An Image on a new child at the parent's origin, or on a new root object when the parent
        // is null.
        return Obj(name, 0f, 0f, parent).AddComponent<Image>();
    }

    /// <summary>A full-screen black image whose CanvasGroup alpha is the fade.</summary>
    static CanvasGroup Fade(string name, float alpha)
    {
        // The fade image is always a root object with a black colour, and the group's alpha, from
        // 0 (clear) to 1 (black), is what Program.Screen reads.
        Image image = Img(name, null);
        image.color = Color.black;
        CanvasGroup group = image.gameObject.AddComponent<CanvasGroup>();
        group.alpha = alpha;
        return group;
    }

    static Animator Animated(GameObject go, params (string name, AnimatorControllerParameterType type)[] parameters)
    {
        Animator animator = go.AddComponent<Animator>();
        // The controller holds only the listed parameters and no animation states.
        animator.runtimeAnimatorController = new RuntimeAnimatorController
        {
            parameters = Array.ConvertAll(parameters, p => new AnimatorControllerParameter { name = p.name, type = p.type })
        };
        return animator;
    }

    static Sprite Blank(string name)
    {
        // A sprite with only a name and no texture.
        return new Sprite { name = name };
    }
}

/*
 * Switches the level into a lava world. ActivateLavaWorld shows the lava and takes control from
 * the player, then a coroutine waits 0.5 s and plays the bear's warning. Once that dialogue
 * closes, control returns and the monster's lava behaviour is switched on at monsterLavaSpeed.
 * TriggerMonsterWarning only shows a dialogue and leaves control as it is.
 */
using System.Collections;
using UnityEngine;

public class ImaginationManager : MonoBehaviour
{
    public static ImaginationManager Instance;

    [Header("Настройки лавы")]
    public GameObject lavaObject; 
    public bool isLavaActive = false;

    [Header("Настройки Монстра")]
    public GameObject monster;
    public float monsterLavaSpeed = 7f; // Скорость бега монстра в мире лавы

    void Awake() 
    { 
        Instance = this; 
    }

    public void ActivateLavaWorld()
    {
        // The flag makes repeat calls do nothing, so the intro and the speed change happen at most
        // once per instance.
        if (isLavaActive) return;
        isLavaActive = true;

        if (lavaObject != null) lavaObject.SetActive(true);

        DialogueManager.Instance.SetPlayerControl(false);
        StartCoroutine(LavaIntroRoutine());
    }

    IEnumerator LavaIntroRoutine()
    {
        yield return new WaitForSeconds(0.5f);

        string[] msgs = new string[] { "Whoa... the floor turned into lava! Careful - don’t fall, you’ll get hurt!" };
        DialogueManager.Instance.StartDialogue(msgs, LivingRoomIntro.Instance.bearPortrait);

        while (DialogueManager.Instance.dialogueBox.activeSelf) yield return null;

        // Control is handed back before the monster is sped up.
        DialogueManager.Instance.SetPlayerControl(true);

        // Включаем агрессию монстра и ускоряем его
        if (monster != null)
        {
            MonsterAI ai = monster.GetComponent<MonsterAI>();
            if (ai != null) 
            {
                ai.EnterLavaWorld();
                // This speed is written after EnterLavaWorld, so it is the value left in place
                // even if that call also sets smoothSpeed.
                ai.smoothSpeed = monsterLavaSpeed; // Устанавливаем бешеную скорость
            }
        }
    }

    public void TriggerMonsterWarning()
    {
        string[] msgs = new string[] { "Wait for the right moment, then jump onto the table - don’t let the monster catch you. It’s faster now!" };
        // Unlike the lava intro, this leaves player control untouched.
        DialogueManager.Instance.StartDialogue(msgs, LivingRoomIntro.Instance.bearPortrait);
    }
}

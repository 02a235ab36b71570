/*
 * Lets a non-player character offer a one-shot dialogue. Start picks the opening line from the
 * dialogues array using a progress flag in the shared GameState. Trigger enter and exit register
 * or clear this NPC as the main character's nearest actor and show or hide a prompt sprite.
 * Interact starts the dialogue once and then clears it, so later trigger entries are ignored.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;

namespace Code {
public class Npc : Actor, IInteractable
{
    [SerializeField] private string dialogueStart;
    [SerializeField] private Sprite portrait;
    [SerializeField] private Sprite promptImg;

    [FormerlySerializedAs("_spriteRenderer")] [SerializeField]
    private SpriteRenderer _promptSpriteRenderer;

    [SerializeField] private GameState _gameState;
    [SerializeField] private String condition;
    [SerializeField] private bool canInteract;
    [SerializeField] private string[] dialogues;
    [SerializeField] private bool interactable;


    private void Start()
    {
        // Loading from Resources overwrites whatever GameState was assigned in the inspector.
        _gameState = Resources.Load<GameState>("GameState");

        // Because of short-circuiting, the flag lookup only runs when interactable is true, and a
        // condition string missing from the dictionary then throws KeyNotFoundException. If
        // neither branch applies, the serialized dialogueStart is kept.
        if (interactable && _gameState.Condition[condition].condition)
        {
            dialogueStart = dialogues[1];
        }
        else if (canInteract)
        {
            dialogueStart = dialogues[0];
        }
    }

    public void setActor(MainCharacter mainCharacter, bool condition)
    {
        mainCharacter.NearestActor = condition ? this : null;
    }

    private void OnTriggerEnter(Collider other)
    {
        // Once the dialogue has been used up, dialogueStart is null and the player is no longer
        // registered or prompted.
        if (dialogueStart == null) return;

        if (other.GetComponent<Actor>() is MainCharacter mainCharacter)
        {
            setActor(mainCharacter, true);
            canInteract = true;
            setPrompt(promptImg);
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.GetComponent<Actor>() is MainCharacter mainCharacter)
        {
            setActor(mainCharacter, false);
            canInteract = false;
            setPrompt(null);
        }
    }

    public void setPrompt(Sprite img)
    {
        _promptSpriteRenderer.sprite = img;
    }
    
    public void Interact(Action onFinishInteraction)
    {
        if (canInteract && dialogueStart != null)
        {
            DialogeManager._DialogeManager.StartDialogue(dialogueStart, onFinishInteraction);
            setPrompt(null);
            dialogueStart = null;
        }
        else
        {
            // No dialogue to wait for; a started one calls back when it ends.
            onFinishInteraction.Invoke();
        }
        // The player must leave and re-enter the trigger to interact again.
        canInteract = false;
    }

    public void Despawn()
    {
        gameObject.SetActive(false);
    }
}
}

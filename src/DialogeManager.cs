using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using Yarn.Unity;

/// <summary>
/// Questa classe gestisce il dialogo.
/// </summary>
public class DialogeManager : MonoBehaviour
{
    [SerializeField]
    private DialogueRunner _dialogueRunner;


    public  static DialogeManager _DialogeManager;


    Inputs _inputs;
    InputAction interact;

    private void Awake()
    {
        // Only the first instance becomes the static reference; later ones still set up their own
        // input.
        if(_DialogeManager == null)
        {
            _DialogeManager = this;
        }
        _inputs = new Inputs();
        interact = _inputs.Controlls.Interact;
        // Interact is enabled here so input works from the first frame.
        interact.Enable();
    }

    //Quando il gameobject viene aggiunto alla scena imposto automaticamente i riferimenti.
    void Reset()
    {
        _dialogueRunner = GetComponent<DialogueRunner>();
    }
   //Starta il dialogo chiama la coroutine e avvisa quando il dialogo è finito
    public void StartDialogue(string dialogueID, System.Action dialogueCallback)
    {
        // A request while dialogue is already running is ignored, and its callback never fires.
        if(!_dialogueRunner.IsDialogueRunning)
        {
            // Stops any earlier wait coroutine so a stale callback cannot fire for this dialogue.
            StopAllCoroutines();
            _dialogueRunner.StartDialogue(dialogueID);
            StartCoroutine(waitForDialogueFinish(dialogueCallback));
        }
    }
    //Questa coroutine si occupa di far sapere all'action handler che in dialog è stato concluso
    private IEnumerator waitForDialogueFinish(System.Action dialogueCallback)
    {
        // Polls once per frame until the runner reports the dialogue is over.
        while (_dialogueRunner.IsDialogueRunning)
            yield return null;
        // The callback is required; null throws here.
        dialogueCallback.Invoke();
    }
}

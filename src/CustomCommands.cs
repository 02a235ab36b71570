/*
 * Registers two Yarn dialogue commands in Awake: CallAction invokes the serialized UnityEvent at
 * the given index, and setGameState writes a boolean into the named condition of the shared
 * GameState.
 */
using UnityEngine;
using UnityEngine.Events;
using Yarn.Unity;

public class CustomCommands : MonoBehaviour
{
    [SerializeField]
    private UnityEvent[] _events;
    [SerializeField]
    private DialogueRunner dialogueRunner;
    [SerializeField]
    private Code.GameState _gameState;

    void Awake()
    {
        dialogueRunner.AddCommandHandler<int>("CallAction",CallAction);
        dialogueRunner.AddCommandHandler<string,bool>("setGameState", SetGameState);
    }

    private void CallAction(int actionId)
    {
        callAction(actionId);
    }
    public void callAction(int i)
    {
        // The index must lie within the _events array.
        _events[i].Invoke();
    }
    public void SetGameState(string stateName, bool state)
    {
        _gameState.Condition[stateName].condition = state;
        
    }
}

/*
 * Drives the main level from the shared GameState conditions. EvaluateBounds hides every bound
 * object, walks the conditions to pick one bound and a checkpoint for the player, then shows that
 * bound and hands its BoxCollider to the Cinemachine confiner. Start, the death sequence and
 * SetCondition all call EvaluateBounds, so camera limits and player position follow whichever
 * conditions are set at that moment.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Cinemachine;
using Core;
using Code;


/// <summary>
/// Questa classe gestisce alcuni eventi della scena e il confiner
/// </summary>
public class GameManager : MonoBehaviour
{
    [SerializeField]
    private GameObject _spriteRenderer;

    [SerializeField]
    private GameState _gameState;

    [SerializeField]
    private SceneLoader sceneLoader;
    [SerializeField]
    private GameObject kyl;
    [SerializeField]
    Npc robert, leo, marting;

    [SerializeField]
    private GameObject[] bounds;
    [SerializeField]
    private GameObject[] checks;


    [SerializeField]
    private CinemachineConfiner _cinemachineConfiner;
    GameObject currentBound;
    void Start()
    {
        // Sets a default, so the first evaluation has a bound even if no condition case matches.
        currentBound = bounds[0];
        EvaluateBounds();
        if (_cinemachineConfiner.m_BoundingVolume == null)
        {
            _cinemachineConfiner.m_BoundingVolume = currentBound.GetComponent<BoxCollider>();
        }
    }
    //Questo metodo serve a valutare dove si deve trovare la condizione in base allo stato at di gameplay
    public void EvaluateBounds()
    {
        foreach(GameObject x in bounds)
        {
            x.SetActive(false);
        }
        // The loop stops at the first of MartingBeat, RobertBeat or LeoBeat found false, in the
        // order Condition yields them; for example, MartingBeat true and RobertBeat false selects
        // bounds[1] and places the player at checks[0].
        foreach (KeyValuePair<string, State> x in _gameState.Condition)
        {
            Debug.Log(x.Key + x.Value.condition.ToString());


        if (x.Key.Equals("MartingBeat") && x.Value.condition == false)
        {
                currentBound = bounds[0];
                kyl.transform.position = checks[0].transform.position;
                break;

        }
        else if (x.Key.Equals("RobertBeat") && x.Value.condition == false)
        {
                currentBound = bounds[1];
                kyl.transform.position = checks[0].transform.position;
                
                break;
        }
        else if (x.Key.Equals("LeoBeat") && x.Value.condition == false)
        {
                currentBound = bounds[2];
                kyl.transform.position = checks[1].transform.position;
                robert.Despawn();
                break;
        }
            else if (x.Key.Equals("LeoBeat") && x.Value.condition == true)
            {
                leo.Despawn();
                
                currentBound = bounds[3];
                kyl.transform.position = checks[2].transform.position;
            }

        else if (x.Key.Equals("ElecBeat") && x.Value.condition == true)
        {
                kyl.transform.position = checks[3].transform.position;
        }
        }

        // If no case set currentBound, the bound from the previous call is reactivated.
        currentBound.SetActive(true);
        _cinemachineConfiner.m_BoundingVolume = currentBound.GetComponent<BoxCollider>();
        
    }
    //Questo metodo gestisce l'effetto che si verifica quando il player muore.
    public void die()
    {
        Debug.Log("You died");
        StartCoroutine(Die());
    }

    /// <summary>
    /// Waits one second, shows the object, waits three more seconds, then reloads and re-evaluates
    /// the bounds.
    /// </summary>
    private IEnumerator Die() {
        yield return new WaitForSeconds(1f);
        _spriteRenderer.SetActive(true);
        yield return new WaitForSeconds(3f);
        sceneLoader.Reload();
        EvaluateBounds();
        StopAllCoroutines();

    }

    //Questo metodo carica la scena del combattimento impostando un riferimento al nemico, è possibile estendere questo codice per creare più fights.
    public void StartFight(string cName) {
        // The prefab is read from Resources at Characters/ plus the given name and stored on the
        // shared GameState.
        _gameState.CurrentEnemy = Resources.Load<GameObject>("Characters/" +cName);
        sceneLoader.LoadFight(cName);
    }


    public void SetCondition(string name)
    {
        _gameState.Condition[name].condition = true;
        sceneLoader.LoadMainLevel();
        EvaluateBounds();
    }

    public void wedding()
    {
        sceneLoader.LoadWeddingCredits();
    }

    
}

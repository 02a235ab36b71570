/*
 * Holds the shared game state as a Unity asset: the player and enemy prefabs to spawn and a table
 * of named progress flags. The spawn methods clone a prefab under a given transform and return its
 * Actor component, or null when the clone has none. The flag table starts with four keys, all
 * false, and BigReset rebuilds it the same way, discarding any flags set since.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Code
{
     [CreateAssetMenu(fileName = "GameState", menuName = "Mean")]
     public class GameState : ScriptableObject
     {
          [SerializeField] private GameObject curenntEnemy;
          [SerializeField] private GameObject currentPlayer;

          [SerializeField] private GameObject bound1;
          [SerializeField] private GameObject bound2;
          [SerializeField] private GameObject bound3;

          public GameObject CurrentEnemy
          {
               get => curenntEnemy;
               set => curenntEnemy = value;
          }

          public GameObject CurrentPlayer
          {
               get => currentPlayer;
               set => currentPlayer = value;
          }

          private Dictionary<String, State> _condition;

          public Dictionary<string, State> Condition
          {
               get => _condition;
               set => _condition = value;
          }

          public Actor InstantiatePlayer(Transform location)
          {
               // Instantiate parents the clone to location, and walking is turned off only when
               // the spawned Actor is a MainCharacter.
               var a = Instantiate(currentPlayer, location).GetComponent<Actor>();

               if (a is MainCharacter mainCharacter) mainCharacter.DeactivateWalk();
               return a;
          }

          public Actor InstantiateEnemy(Transform location)
          {
               return Instantiate(curenntEnemy, location).GetComponent<Actor>();
          }

          public void BigReset()
          {
               // This replaces the whole dictionary instead of clearing it, so a caller still
               // holding the old table from Condition keeps its stale values.
               _condition = new Dictionary<string, State>
               {
                    {"MartingBeat", new State(false, null)},
                    {"RobertBeat", new State(false, null)},
                    {"LeoBeat", new State(false, null)},
                    {"ElecBeat", new State(false, null)},
               };
          }

          public GameState()
          {
               _condition = new Dictionary<string, State>
               {
                    {"MartingBeat", new State(false, null)},
                    {"RobertBeat", new State(false, null)},
                    {"LeoBeat", new State(false, null)},
                    {"ElecBeat", new State(false, null)},
               };
          }
     }
}

/*
 * Holds one game-state flag together with an associated bounding-box GameObject.
 */
using UnityEngine;
using Core;

public class State
{
    public bool condition;
    public GameObject BoundingBox;

    public State(bool condition, GameObject bounds)
    {
        this.condition = condition;
        this.BoundingBox = bounds;
    }
}

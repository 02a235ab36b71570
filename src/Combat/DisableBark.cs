/*
 * Deactivates the GameObject carrying this component, along with its children, whenever Disable is
 * called.
 */
using UnityEngine;

namespace Combat
{
    public class DisableBark : MonoBehaviour
    {
        public void Disable()
        {
            gameObject.SetActive(false);
        }
    }
}

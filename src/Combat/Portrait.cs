using UnityEngine;
using UnityEngine.UI;

namespace Combat
{
    /// <summary>
    /// Shows a fighter's combat sprite on this object's Image.
    /// </summary>
    public class Portrait : MonoBehaviour
    {
        public void SetPortraits(Sprite[] sprites)
        {
            GetComponent<Image>().sprite = sprites[0];
        }
    }
}

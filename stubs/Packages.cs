// Stand-ins for the Unity packages TextMeshPro (TMPro.TMP_Text) and Cinemachine
// (CinemachineConfiner): they hold the values the game sets and draw nothing.
using UnityEngine;

namespace TMPro
{
    public class TMP_Text : Component
    {
        public string text;
        public Color color;
    }
}

namespace Cinemachine
{
    public class CinemachineConfiner : Component
    {
        public Collider m_BoundingVolume;
    }
}

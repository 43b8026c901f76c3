// Stands in for the Cinemachine package: a virtual camera that the main camera follows each frame.
using UnityEngine;

namespace Cinemachine
{
    public struct LensSettings
    {
        public float OrthographicSize;
    }

    public class CinemachineVirtualCamera : Behaviour
    {
        public Transform Follow;
        public LensSettings m_Lens = new LensSettings { OrthographicSize = 5 };
    }
}

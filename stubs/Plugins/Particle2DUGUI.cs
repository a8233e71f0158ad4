// Stand-in for the Particle2D plugin's UI particle component, not the real plugin: no particles are
// made or drawn.
using UnityEngine;

public class Particle2DUGUI : MonoBehaviour
{
    public void Play()
    {
    }
}

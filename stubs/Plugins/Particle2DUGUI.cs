// Stand-in for the Particle2D plugin's UI particle component, not the real plugin: no particles are
// made or drawn; it keeps whether it plays.
using UnityEngine;

public class Particle2DUGUI : MonoBehaviour
{
    public bool isPlaying { get; private set; }

    public void Play()
    {
        isPlaying = true;
    }
}

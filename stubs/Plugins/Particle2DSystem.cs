// Stand-in for the Particle2D plugin's particle system component, not the real plugin: no particles
// are made or drawn; it keeps its settings and whether it plays.
using UnityEngine;

public class Particle2DSystem : MonoBehaviour
{
    public int sortingOrder;
    public string sortingLayerName = "Default";
    /// <summary>Plays when enabled, as Unity's particle systems do.</summary>
    public bool playOnAwake = true;

    public bool isPlaying { get; private set; }

    void OnEnable()
    {
        if (playOnAwake) Play();
    }

    public void Play()
    {
        isPlaying = true;
    }

    public void Stop(bool withChildren = true)
    {
        isPlaying = false;
    }
}

// Stand-in for the Particle2D plugin's particle system component, not the real plugin: no particles
// are made or drawn; it keeps its settings.
using UnityEngine;

public class Particle2DSystem : MonoBehaviour
{
    public int sortingOrder;
    public string sortingLayerName = "Default";
    public bool playOnAwake = true;

    public void Play()
    {
    }

    public void Stop(bool withChildren = true)
    {
    }
}

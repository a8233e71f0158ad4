// Stand-in for the Bone2D skeletal animation plugin's Armature component, not the real plugin: no
// bones; it plays its clips through the object's Animator.
using UnityEngine;

namespace Bone2D
{
    public class Armature : MonoBehaviour
    {
        Animator m_Animator;

        /// <summary>The object's Animator, added when the object has none.</summary>
        public Animator animator
        {
            get
            {
                if (!m_Animator) m_Animator = GetComponent<Animator>();
                if (!m_Animator) m_Animator = gameObject.AddComponent<Animator>();
                return m_Animator;
            }
        }
    }
}

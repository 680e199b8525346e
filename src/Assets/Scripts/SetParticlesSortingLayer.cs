/*
 * At start, puts the renderer on this object with the ParticleSystem onto the Particles sorting
 * layer.
 */
using UnityEngine;

namespace Assets.Scripts
{
    public class SetParticlesSortingLayer : MonoBehaviour
    {
        void Start()
        {
            ParticleSystem ps = this.GetComponent<ParticleSystem>();
            ps.GetComponent<Renderer>().sortingLayerName = "Particles";
        }
    }
}

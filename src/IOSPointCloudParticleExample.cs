/*
 * Declares fields only: a particle prefab, a point cap and a particle size set in the Inspector,
 * plus private per-frame state.
 */
using GoogleARCore;
using UnityEngine;
using UnityEngine.XR.iOS;

public class IOSPointCloudParticleExample : MonoBehaviour {
    public ParticleSystem pointCloudParticlePrefab;
    public int maxPointsToShow;
    public float particleSize = 1.0f;

    private bool frameUpdated = false;
    private ParticleSystem currentPS = null;
    private ParticleSystem.Particle[] particles = null;
}

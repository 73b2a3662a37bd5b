/*
 * Turns the target particle system on and off as a fixed sphere enters or leaves the main camera's
 * view. OnEnable builds a CullingGroup with one sphere placed at the object's position at that
 * moment, using cullingRadius. OnStateChanged then turns emission on or off and plays or stops the
 * particle system. OnDisable disposes the group, and the next enable builds a new one.
 */
using UnityEngine;

public class CustomParticleCulling : MonoBehaviour {

    public ParticleSystem target;
    private CullingGroup m_CullingGroup;

    public float cullingRadius = 10;
    public bool autoPlay = true;

    void Start () {
        if (target == null) {
            target = GetComponent<ParticleSystem>();
        }
    }

    void OnStateChanged(CullingGroupEvent sphere) {
        // Only transitions are handled. A sphere that stays visible or hidden causes no change.
        // The argument true passed to Play also starts child systems.
        if (sphere.hasBecomeVisible) {
            var em = target.emission;
            em.enabled = true;
            if (autoPlay) {
                target.Play(true);
            }
        } else if (sphere.hasBecomeInvisible) {
            var em = target.emission;
            em.enabled = false;
            target.Stop();
        }
    }

    void OnEnable() {
        m_CullingGroup = new CullingGroup();
        m_CullingGroup.targetCamera = Camera.main;
        m_CullingGroup.SetBoundingSpheres(new BoundingSphere[] {
            new BoundingSphere(transform.position, cullingRadius)
        });
        m_CullingGroup.SetBoundingSphereCount(1);
        m_CullingGroup.onStateChanged += OnStateChanged;
    }

    void OnDisable() {
        if (m_CullingGroup != null) {
            m_CullingGroup.Dispose();
        }
    }
}

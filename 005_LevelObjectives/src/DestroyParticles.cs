/*
 * Caches every child ParticleSystem once, then each frame destroys the GameObject of any that has
 * stopped playing. When none is left alive, it also destroys its own GameObject if
 * destroyWhenEmpty is set.
 */
using UnityEngine;

public class DestroyParticles : MonoBehaviour
{
    private ParticleSystem[] particleSystems;
    
    [SerializeField]
    private bool destroyWhenEmpty = true;

    private void Awake()
    {
        particleSystems = GetComponentsInChildren<ParticleSystem>();
    }

    private void Update()
    {
        bool allSystemsDead = true;

        if (particleSystems != null)
        {
            for(int i = 0;i < particleSystems.Length;i++)
            {
                // Destroyed systems compare as false in Unity, so entries removed on earlier
                // frames are skipped.
                if (particleSystems[i])
                {
                    if (!particleSystems[i].IsAlive())
                    {
                        Destroy(particleSystems[i].gameObject);
                    }
                    else
                    {
                        allSystemsDead = false;
                    }
                }
            }

        }

        // allSystemsDead stays true when the array is empty or every entry is already destroyed,
        // so an object with no particle systems is destroyed on its first Update.
        if (destroyWhenEmpty)
        {
            if (allSystemsDead)
            {
                Destroy(gameObject);
            }
        }
    }
}

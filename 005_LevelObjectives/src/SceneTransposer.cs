using UnityEngine;


public class SceneTransposer : MonoBehaviour
{
    //How far from 0,0,0 to allow the focus object to get before recentering the scene
    [Range(50f, 10000f)]
    public float relocationDistance = 50f;
    //The object the scene should be centered on
    public Transform focusObject;
    //The root Transform of the scene all the other objects are children of
    public Transform gameSceneRoot;

    void Start()
    {
        // Buffer is reused for every particle system moved; systems holding more than maxParticles
        // only have the first maxParticles read back.
        particles = new ParticleSystem.Particle[maxParticles];
    }

    void Update()
    {
        if(focusObject != null)
        {
            if (gameSceneRoot != null)
            {
                // Checked in local space under gameSceneRoot, so relocationDistance is measured
                // from the root's origin.
                if(focusObject.localPosition.magnitude >= relocationDistance)
                {
                    // Shifting every child by minus the focus position puts the focus object back
                    // at the origin.
                    RecenterScene(-focusObject.localPosition);
                }
            }
        }
    }

    //Move Scene
    //Move all rootObjects child objects by a certain amount
    private void RecenterScene(Vector3 moveAmount)
    {
        for(int i = 0; i < gameSceneRoot.childCount; i++)   //Get Objects
        {
            Transform child = gameSceneRoot.GetChild(i);

            if (child.GetComponent<Rigidbody>() != null)
            {
                // Rigidbodies are moved through the physics API as well as the transform so
                // physics agrees with the new position.
                child.GetComponent<Rigidbody>().MovePosition(child.GetComponent<Rigidbody>().position + moveAmount);
            }

            // Only direct children of the root are offset; deeper objects follow as they are
            // parented to them.
            child.localPosition += moveAmount;

            MoveChildObject(child, moveAmount);
        }
    }

    private void MoveChildObject(Transform child, Vector3 moveAmount)   //Move Scene, Recursive
    {
        
        ParticleSystem childParticleSystem = child.GetComponent<ParticleSystem>();

        if (childParticleSystem != null)
        {
            // World-space particles do not follow their transform, so they must be shifted by
            // hand; local-space ones already moved with their parent.
            if(childParticleSystem.simulationSpace == ParticleSystemSimulationSpace.World)
            {
                int numParticulates = childParticleSystem.GetParticles(particles);

                Debug.Log("Moving Particle System:    " + numParticulates);

                for(int i = 0; i < numParticulates; i++)
                {
                    particles[i].position += moveAmount;
                }

                // Writes back only the count read, leaving the rest of the buffer unused.
                childParticleSystem.SetParticles(particles, numParticulates);
            }
        }

        //Move Child Objects:
        for(int i = 0; i < child.childCount; i++)
        {
            MoveChildObject(child.GetChild(i), moveAmount); 	//RECURSION - process all child objects.
        }

    }


    ParticleSystem.Particle[] particles;
    const int maxParticles = 16384;

}

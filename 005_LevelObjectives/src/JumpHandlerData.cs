/*
 * A jump is described by an asset that creates JumpHandlerInstance objects, which track height
 * from BeginJump through repeated Update calls. CalculateJumpPositions runs a fresh instance step
 * by step to sample the jump's path, and DrawGizmos draws that path as line segments.
 */
using UnityEngine;
using System.Collections.Generic;


public abstract class JumpHandlerData : ScriptableObject
{
    public abstract JumpHandlerInstance CreateHandlerInstance();

    public List<Vector3> CalculateJumpPositions( float yStep, float forwardStep, float startHeight, float minHeight, float startYVelocity, out float maxHeight )
    {
        JumpHandlerInstance handler = CreateHandlerInstance();

        List<Vector3> positions = new List<Vector3>();
        Vector3 position = new Vector3( 0.0f, startHeight, 0.0f );
        handler.BeginJump( position.y, startYVelocity );
        maxHeight = startHeight;

        int loopCount = 0;
        // Each point is recorded before stepping. The loop ends once height falls below minHeight,
        // and that final point is appended afterwards, so the list ends below minHeight. Sampling
        // stops after 10,000 steps if the height never drops that far.
        for( ;; )
        {
            positions.Add( position );
            position.y = handler.Update( position.y, yStep );
            // Forward distance scales with the step, so forwardStep 5 and yStep 0.1 move 0.5 along
            // z per sample.
            position.z += forwardStep * yStep;
            if ( maxHeight < position.y )
                maxHeight = position.y;
            loopCount++;
            if ( loopCount > 9999 )
            {
                Debug.LogError( "Too many iterations" );
                break;
            }
            if ( position.y < minHeight )
                break;
        }

        positions.Add( position );

        return positions;
    }

    public virtual void DrawGizmos( float yStep, float forwardStep, float startYVelocity )
    {
        float maxHeight;
        // Starts at height 0 and samples until the height is below -10.
        List<Vector3> positions = CalculateJumpPositions( yStep, forwardStep, 0, -10, startYVelocity, out maxHeight );
        for( int i = 1; i < positions.Count; i++ )
        {
            Gizmos.DrawLine( positions[ i - 1 ], positions[ i ] );
        }
    }
}



public abstract class JumpHandlerInstance
{
    public abstract JumpHandlerData DataBase { get; }
    public abstract bool IsDescending { get; }

    public abstract void Reset();
    public abstract float Update( float currentHeight, float deltaValue );
    public abstract void BeginJump( float currentHeight, float startYVelocity = 1 );
}

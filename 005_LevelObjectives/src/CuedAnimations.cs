using System;

/// <summary>
/// Player animations played in turn, each queued behind the one before.
/// </summary>
[Serializable]
public class CuedAnimations
{
    public string[] AnimationNames = new string[0];

    public void Play()
    {
        PlayerController player = SingletonMonoBehaviour<PlayerController>.Instance;
        for (int i = 0; i < AnimationNames.Length; i++)
        {
            player.PlayAnimationQueued( AnimationNames[i] );
        }
    }
}

/// <summary>
/// Told when the player smashes through it while invincible.
/// </summary>
public interface IInvincibleHitReceiver
{
    void OnInvincibleHit();
}

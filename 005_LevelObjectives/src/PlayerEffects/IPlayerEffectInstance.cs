namespace PlayerEffects
{
    /// <summary>
    /// One running effect made from a PlayerEffectData. UpdateEffect returns true once the effect
    /// is finished, after which the manager calls DoDestroy.
    /// </summary>
    public interface IPlayerEffectInstance
    {
        PlayerEffectData DataBase { get; }

        void BeginEffect();
        void EndEffect(bool aImmediate);
        bool UpdateEffect();
        void DoDestroy();
    }
}

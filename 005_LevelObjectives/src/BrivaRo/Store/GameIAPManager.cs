/*
 * Makes the store's IAP manager use a UnityIAPProvider component on its own game object.
 */
using BrivaRo;
using BrivaRo.Store;

namespace BrivaRo.Store
{
    internal sealed class GameIAPManager : IAPManager
    {
        public GameIAPManager GetGameIAPManager()
        {
            // This cast throws InvalidCastException if the singleton is another IAPManager
            // subclass.
            return (GameIAPManager)SingletonMonoBehaviour<IAPManager>.Instance;
        }

        protected override IAPProvider CreateIAPProvider()
        {
            IAPProvider provider = null;

            provider = gameObject.AddComponent<UnityIAPProvider>();

            return provider;
        }
    }
}

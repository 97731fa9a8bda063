namespace Pelsara.Mirage.GameActivities
{
    using UnityEngine;

    public class GameActivitiesService : MonoBehaviour
    {
        private IGameActivitiesProvider provider;
        public IGameActivitiesProvider Provider
        {
            get
            {
                if (provider == null)
                    Initialize();

                return provider;
            }
        }

        protected void Initialize()
        {
#if UNITY_EDITOR
            provider = new EditorGameActivitiesProvider();
#endif 
#if UNITY_ANDROID
            provider = new AndroidGameActivitiesProvider();
#endif
#if UNITY_IOS
            provider = new IOSGameActivitiesProvider();
#endif
        }
    }
}

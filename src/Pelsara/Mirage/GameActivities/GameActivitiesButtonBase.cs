/*
 * Base class for UI buttons that run OnClick when the Button on the same GameObject is pressed.
 * RequireComponent ensures that Button exists; the click listener is added in Awake and removed in
 * OnDestroy.
 */
namespace Pelsara.Mirage.GameActivities
{
    using UnityEngine;
    using UnityEngine.UI;

    [RequireComponent(typeof(Button))]
    public abstract class GameActivitiesButtonBase : MonoBehaviour
    {
        private Button button;

        private void Awake()
        {
            button = GetComponent<Button>();
            button.onClick.AddListener(OnClick);
        }

        private void OnDestroy()
        {
            button.onClick.RemoveListener(OnClick);
        }

        protected abstract void OnClick();
    }
}

/*
 * Base for window components that apply rendering settings while a window is shown and can put the
 * earlier ones back on hide. Subclasses supply the save, apply and restore steps, and the window
 * callbacks decide when each runs. Saving happens only if restoreSettingOnHide is set: once at
 * initialization, before every show, or both.
 */
namespace Pelsara.Framework.UserInterface
{
    using Pelsara.Framework.Attributes;
    using Pelsara.Framework.Core.ServiceLocator;
    using Pelsara.Mirage.Camera;
    using UnityEngine;
    using UnityEngine.UI;

    public abstract class BaseShaderPropertiesOnWindow : MonoBehaviour,
        IOnWindowHide, IOnWindowShow, IOnWindowInitialized
    {
        [HideIf("restoreSettingOnHide", false)]
        [SerializeField]
        private bool saveSettingsOnInitialization;

        [HideIf("restoreSettingOnHide", false)]
        [SerializeField]
        private bool saveSetttingBeforeApply;

        [SerializeField]
        private bool restoreSettingOnHide;

        public void OnWindowHide()
        {
            if (restoreSettingOnHide)
            {
                this.RestoreSettings();
            }
        }

        public virtual void OnWindowInitialized(Window window)
        {
            if (restoreSettingOnHide && saveSettingsOnInitialization)
            {
                SaveSettings();
            }
        }

        public void OnWindowShow()
        {
            // Saving has to come before ApplySettings, because afterwards the globals hold this
            // window's own values and a save would capture those instead of the earlier state.
            if (restoreSettingOnHide && saveSetttingBeforeApply)
            {
                SaveSettings();
            }
            ApplySettings();
        }

        protected abstract void SaveSettings();

        protected abstract void ApplySettings();

        protected abstract void RestoreSettings();
    }
}

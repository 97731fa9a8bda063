/*
 * Variant of TextButtonSubPrefab that treats its text as a localization key, applying the
 * translation on instantiation and again on every language change event.
 */
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Localization;

namespace Pelsara.Mirage.UI.Widgets.Buttons
{
    public class LocalizedTextButtonSubPrefab : TextButtonSubPrefab
    {
        ServiceReference<ILocalizationService> localization = new ServiceReference<ILocalizationService>();

        public override void OnInstantiate ()
        {
            localization.Reference.OnLanguageChangeEvent += OnLanguageChanged;
            OnLanguageChanged(localization.Reference);
            // The base OnInstantiate is not called, so the sprite is applied here.
            Instance.SetImage(sprite);
        }

        void OnLanguageChanged (ILocalizationService localization)
        {
            Instance.SetText(localization.GetString(text));
        }
    }
}

/*
 * Options storage keyed by OptionsDataKey, registered under its storage name by Unity's
 * runtime-initialize hook without any call from other code.
 */
using DG.Tweening;
using Pelsara.Mirage.Data;
using UnityEngine;

namespace Pelsara.Mirage.UI.Windows.Options
{
    public class OptionsData : DataStorage<OptionsDataKey>
    {
        [RuntimeInitializeOnLoadMethod]
        private static void Initialize()
        {
            OptionsData.Initialize("MIRAGE_OPTIONS_DATA");
        }
    }
}

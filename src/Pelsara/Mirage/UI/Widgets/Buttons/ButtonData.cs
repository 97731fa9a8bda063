/*
 * Immutable data for one popup button: a label, an optional sprite, a click callback, and whether
 * the label is a localization key to translate.
 */
using System;
using UnityEngine;

namespace Pelsara.Mirage.UI.Widgets.Buttons
{
    public class ButtonData
    {
        /// <summary>
        /// Shorthand with no image and a localized label.
        /// </summary>
        public ButtonData (string label, Action callback) : this(label, null, callback, true)
        {
        }

        public ButtonData (string label, Sprite image, Action callback, bool localize = true)
        {
            Image = image;
            Label = label;
            Callback = callback;
            Localize = localize;
        }

        public string Label { get; private set; }

        public Sprite Image { get; private set; }

        public Action Callback { get; private set; }

        public bool Localize { get; private set; }
    }
}

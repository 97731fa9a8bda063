/*
 * Sub-prefab wrapper that applies its serialized text and sprite to the spawned TextButton; empty
 * text or a null sprite hides that child.
 */
using Pelsara.Framework.SubPrefab;
using UnityEngine;

namespace Pelsara.Mirage.UI.Widgets.Buttons
{
    public class TextButtonSubPrefab : SubPrefab<TextButton>
    {
        [SerializeField]
        protected string text;
        [SerializeField]
        protected Sprite sprite;

        public override void OnInstantiate()
        {
            Instance.SetText(text);
            Instance.SetImage(sprite);
        }
    }
}

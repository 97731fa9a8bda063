/*
 * Defines an ability listener that asks for its trigger to be shown.
 */
using System;
using UnityEngine;
using Pelsara.Mirage.Client.Results;
using Pelsara.Mirage.Client.Board;
using Pelsara.Framework.Routines;
using Pelsara.Pooling;
using Pelsara.Mirage.Pooling;
using Pelsara.Mirage.Graphics;
using DG.Tweening;
using Pelsara.Mirage.UI.Visualizers;
using Pelsara.Framework.Audio;
using Pelsara.Mirage.UI.Windows.Gameplay;
using UnityEngine.UI;
using AnimatorExtensions = Pelsara.Framework.Animations.AnimatorExtensions;
using Pelsara.Framework.Time;
using Pelsara.Mirage.Audio;

namespace Pelsara.Mirage.Client.Tasks
{
    public class TestAbilityListener : GenericEffectListener
    {
        #region Properties
        public override bool ShowTrigger { get { return true; } }
        #endregion

        /// <summary>
        /// The body is empty, so onFinished is not called here.
        /// </summary>
        public override void OnResultActivated(GenericAbilityEffectResult gameResult, Action onFinished)
        {

        }
    }
}

/*
 * ButtonHighlight starts or stops a pulse highlight by setting a bool parameter on the assigned
 * Animator; the parameter name is chosen in the inspector.
 */
namespace Pelsara.Mirage.UI.Windows
{
    using Pelsara.Framework.Animations;
    using UnityEngine;
    public class ButtonHighlight : MonoBehaviour
    {
        #region Fields
        [SerializeField] private Animator animator;
        [SerializeField, AnimatorParameter(AnimatorControllerParameterType.Bool)] private string pulseBool;
        #endregion

        #region Methods
        #region Public Methods
        public void TogglePulse(bool isOn) => animator.SetBool(pulseBool, isOn);
        #endregion
        #endregion
    }
}

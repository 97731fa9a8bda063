/*
 * Each time its window is shown, makes objectToShow active only when the quest service reports
 * HasNotification; nothing updates while the window stays open.
 */
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.UserInterface;
using Pelsara.Mirage.Quest;
using UnityEngine;

namespace Pelsara.Mirage.UI.Widgets.Generic
{
    public class ShowOnQuestNotification : MonoBehaviour, IOnWindowShow
    {
        [SerializeField]
        private GameObject objectToShow;

        private ServiceReference<QuestService> questService;

        public void OnWindowShow()
        {
            objectToShow.SetActive(questService.Reference.HasNotification);
        }
    }
}

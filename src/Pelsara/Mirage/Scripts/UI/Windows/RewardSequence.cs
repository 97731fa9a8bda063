using DG.Tweening;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Mirage.Rewards;
using Pelsara.Framework.Routines;
using Pelsara.Mirage.Animation;
using Pelsara.UI;
using Pelsara.Mirage.UI.Visualizers;
using UnityEngine;
using Pelsara.Framework.Services.Sound;
using Pelsara.Mirage.Sound;
using UnityEngine.UI;
using Pelsara.Framework.Core.Delegates;
using Pelsara.UserInterface.Extensions;

public class RewardSequenceData
{

}

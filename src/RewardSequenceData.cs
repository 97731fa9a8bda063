/*
 * Declares the RewardSequenceData class, which has no members.
 */
using DG.Tweening;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Mirage.Rewards;
using Pelsara.Framework.Routines;
using Pelsara.UI;
using Pelsara.Mirage.UI.Visualizers;
using UnityEngine;
using UnityEngine.UI;

public class RewardSequenceData
{

}

/*
 * Declares matching pool data and pool controller pairs for eight kinds of pooled objects:
 * rewards, effect icons, feedforward visuals, grid visuals, pawns, tile objects, UI and visual
 * effects. Each pair fixes `BasePoolData` and `BasePoolController` to one key type and adds no
 * members of its own. The data classes are marked `Serializable` so Unity can serialize them.
 */
using System;
using Pelsara.Mirage.Configs.Units;
using Pelsara.Pooling;

namespace Pelsara.Mirage.Pooling
{
	[Serializable]
	public class RewardPoolData : BasePoolData<RewardPoolType>
	{
	}

	public class RewardPoolController : BasePoolController<RewardPoolData,RewardPoolType>
	{
	}

	[Serializable]
	public class EffectIconPoolData : BasePoolData<EffectIconPoolType>
	{
	}

	public class EffectIconPoolController : BasePoolController<EffectIconPoolData, EffectIconPoolType>
	{
	}

	[Serializable]
	public class FeedforwardVisualsPoolData : BasePoolData<FeedforwardVisualsPoolType>
	{
	}

	public class FeedforwardVisualsPoolController : BasePoolController<FeedforwardVisualsPoolData, FeedforwardVisualsPoolType>
	{
	}

	[Serializable]
	public class GridVisualsPoolData : BasePoolData<GridVisualsPoolType>
	{
	}

	public class GridVisualsPoolController : BasePoolController<GridVisualsPoolData, GridVisualsPoolType>
	{
	}

	/// <summary>
	/// Pawns are keyed by `UnitType` from the unit configs rather than by a pool-specific enum.
	/// </summary>
	[Serializable]
	public class PawnPoolData : BasePoolData<UnitType>
	{
	}

	public class PawnPoolController : BasePoolController<PawnPoolData, UnitType>
	{
	}

	[Serializable]
	public class TileObjectPoolData : BasePoolData<TileObjectPoolType>
	{
	}

	public class TileObjectPoolController : BasePoolController<TileObjectPoolData, TileObjectPoolType>
	{
	}

	[Serializable]
	public class UIPoolData : BasePoolData<UIPoolType>
	{

	}

	public class UIPoolController : BasePoolController<UIPoolData, UIPoolType>
	{

	}

	[Serializable]
	public class VisualEffectsPoolData : BasePoolData<VisualEffectsPoolType>
	{
	}

	public class VisualEffectsPoolController : BasePoolController<VisualEffectsPoolData, VisualEffectsPoolType>
	{
	}
}

/*
 * Spawns pooled outline pieces around the true cells of a selection grid. The constructor visits
 * every corner point between cells, counts the selected cells meeting there and picks an outer
 * corner, inner corner, straight edge or cross piece, rotated by which cells those are. Destroy
 * despawns every stored piece.
 */
using System.Collections.Generic;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Mirage.Client;
using Pelsara.Mirage.Pooling;
using Pelsara.Pooling;
using UnityEngine;

namespace Pelsara.Mirage.UI.Scene
{
	public class GridOutline
	{
		private ServiceReference<IGameService> gameService;
		private ServiceReference<IGrid> grid;
		private List<PoolMember> playOptionVisuals;

		public GridOutline(bool[,] selection)
		{
			playOptionVisuals = new List<PoolMember>();

			int width = selection.GetLength(0);
			int height = selection.GetLength(1);

			bool isPlayerInverted = gameService.Reference.LocalPlayer == gameService.Reference.BottomPlayer;
			// Pieces turn an extra 180 degrees when the local player is not the bottom player.
			float offset = isPlayerInverted ? 0f : 180f;

			// Corner points run one past the last cell on each axis, so a 3 by 2 selection has 4
			// by 3 points.
			for (int x = 0; x < width + 1; x++)
			{
				for (int y = 0; y < height + 1; y++)
				{
					// Indices go round the point: 0 is cell (x, y-1), 1 is (x, y), 2 is (x-1, y),
					// 3 is (x-1, y-1); neighbouring indices share an edge, 3 wraps to 0, and cells
					// off the grid count as unselected.
					bool[] around = new bool[4];

					int previousX = x - 1;
					int nextX = x;

					int previousY = y - 1;
					int nextY = y;

					around[0] = nextX < width && previousY >= 0 && selection[nextX, previousY];
					around[1] = nextX < width && nextY < height && selection[nextX, nextY];
					around[2] = previousX >= 0 && nextY < height && selection[previousX, nextY];
					around[3] = previousX >= 0 && previousY >= 0 && selection[previousX, previousY];

					int surrounded = 0;

					for (int i = 0; i < around.Length; i++)
					{
						surrounded += around[i] ? 1 : 0;
					}

					if (surrounded == 0)
					{
						continue;
					}

					// Get real corner position so that it has to be rendered between tiles by displacing half of a tile length.
					Vector3 position = Vector3.Lerp(grid.Reference.CoordinatesToWorldPosition(new IntVector2(x, y)), grid.Reference.CoordinatesToWorldPosition(new IntVector2(x - 1, y - 1)), 0.5f);

					// For one selected cell at (0,0), point (0,0) sees only index 1 and gets an
					// outer corner at 90 degrees plus offset, and point (1,1) sees only index 3,
					// at 270; points with all four selected get no piece.
					if (surrounded == 1)
					{
						int oneIndex = 0;
						for (int i = 0; i < around.Length; i++)
						{
							if (around[i])
							{
								oneIndex = i;
							}
						}

						playOptionVisuals.Add(SimplePool.SpawnType(
							GridVisualsPoolType.OuterCorner,
							position + Vector3.up * 0.01f,
							Quaternion.Euler(90, 0, 90 * oneIndex + offset)));
					}
					else if (surrounded == 3)
					{
						// Rotation follows the single unselected cell instead.
						int oneIndex = 0;
						for (int i = 0; i < around.Length; i++)
						{
							if (!around[i])
							{
								oneIndex = i;
							}
						}
						playOptionVisuals.Add(SimplePool.SpawnType(
							GridVisualsPoolType.InnerCorner,
							position + Vector3.up * 0.01f,
							Quaternion.Euler(90, 0, 90 * oneIndex + offset - 90)));
					}
					else if (surrounded == 2)
					{
						// Two selected neighbours give a straight edge rotated by the first of the
						// pair (3 for cells 3 and 0); a diagonal pair leaves -1 and gets a cross
						// piece.
						int oneIndex = -1;
						for (int i = 0; i < around.Length; i++)
						{
							int next = (int)Mathf.Repeat(i + 1, around.Length);
							if (around[i] && around[next])
							{
								oneIndex = i;
							}
						}

						if (oneIndex != -1)
						{
							playOptionVisuals.Add(SimplePool.SpawnType(
								GridVisualsPoolType.Straight,
								position + Vector3.up * 0.01f,
								Quaternion.Euler(90, 0, 90 * oneIndex + offset)));
						}
						else
						{
							oneIndex = around[0] ? 0 : 1;

							playOptionVisuals.Add(SimplePool.SpawnType(
	                            GridVisualsPoolType.CrossSection,
	                            position + Vector3.up * 0.01f,
	                            Quaternion.Euler(90, 0, 90 * oneIndex + offset + 90)));
						}
					}
				}
			}
		}

		public void Destroy()
		{
			for (int i = 0; i < playOptionVisuals.Count; i++)
			{
				playOptionVisuals[i].Despawn();
			}
			playOptionVisuals.Clear();
		}
	}
}

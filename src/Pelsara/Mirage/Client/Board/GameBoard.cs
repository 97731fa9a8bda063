/*
 * Holds a board's width, height and config id, plus a list of tiles kept in the order AddTile
 * received them. Count and the indexer read that list.
 */
using System.Collections.Generic;

namespace Pelsara.Mirage.Client.Board
{
    public class GameBoard
    {
        private int width;
        private int height;
        private string boardConfigId;
        private List<Tile> tiles = new List<Tile>();

        public GameBoard(int width, int height, string boardConfigId)
        {
            this.width = width;
            this.height = height;
            this.boardConfigId = boardConfigId;
        }

        public int Width
        {
            get
            {
                return width;
            }
        }

        public int Height
        {
            get
            {
                return height;
            }
        }

        /// <summary>
        /// Returns the config id passed to the constructor.
        /// </summary>
        public string BoardId
        {
            get
            {
                return boardConfigId;
            }
        }

        public int Count
        {
            get
            {
                return tiles.Count;
            }
        }

        public Tile this[int index]
        {
            get
            {
                return tiles[index];
            }
        }

        /// <summary>
        /// Appends without checking for duplicates or against width times height, so Count can
        /// differ from the board area.
        /// </summary>
        public void AddTile(Tile tile)
        {
            tiles.Add(tile);
        }
    }
}

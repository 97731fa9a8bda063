/*
 * Board message data: an older form with typed tile states, and the current form with tile strings
 * plus a list of pieces.
 */
using System.Collections.Generic;
using Pelsara.Framework.Core;

namespace Pelsara.Mirage.Multiplayer.Socket.MessageData
{
    public class OldBoardData
    {
        public int width;
        public int height;
        public List<TileState> tiles;

    }

    public class BoardData
    {
        public int width;
        public int height;
        public List<string> tiles;
        public List<PieceData> pieces;
    }
}

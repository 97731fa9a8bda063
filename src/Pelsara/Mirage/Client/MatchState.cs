/*
 * Holds the fixed setup of one two-player match: its id, board layout, board, player list, and the
 * starting and active players. The constructor uses the signed-in user's id to split the list into
 * a local and a remote player. It gives the first listed player a forward direction and the second
 * a backward one. The properties only return what the constructor stored.
 */
using System.Collections.Generic;

using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Mirage.Client.Board;
using Pelsara.Mirage.Client.Cards;
using Pelsara.Mirage.Network;
using Pelsara.Mirage.Multiplayer;

namespace Pelsara.Mirage.Client
{
    public class MatchState
    {
        private string matchId;
        private BoardLayout boardLayout;
        private GameBoard gameBoard;
        private List<Player> players;
        private Player localPlayer;
        private Player remotePlayer;
        private Player startingPlayer;
        private Player activePlayer;

        private ServiceReference<UserDataService> userDataService;
    
        /// <summary>
        /// Expects players to hold at least two entries: index 0 is the bottom player and index 1
        /// is the top player.
        /// </summary>
        public MatchState(string matchId, BoardLayout boardLayout, GameBoard gameBoard, List<Player> players, Player startingPlayer, Player activePlayer)
        {
            this.matchId = matchId;
            this.boardLayout = boardLayout;
            this.gameBoard = gameBoard;
            this.players = players;
            this.startingPlayer = startingPlayer;
            this.activePlayer = activePlayer;

            // This id decides which list entry is local. Any id not equal to players[0].Id makes
            // players[1] local and players[0] remote, without checking players[1].Id.
            string localID = userDataService.Reference.UserData.UserID;

            //Determine local and remote player
            localPlayer = localID == players[0].Id ? players[0] : players[1];
            remotePlayer = localID == players[0].Id ? players[1] : players[0];

            //Determine player directions
            BottomPlayer.Direction = IntVector2.Forward;
            // Both direction assignments go through BottomPlayer and TopPlayer, which index the
            // players field, so they must run after that field is set above.
            TopPlayer.Direction = IntVector2.Back;
        }

        public string MatchID { get { return matchId; } }
        public BoardLayout BoardLayout { get { return boardLayout; } }
        public GameBoard GameBoard { get { return gameBoard; } }
        public Player BottomPlayer { get { return players[0]; } }
        public Player TopPlayer { get { return players[1]; } }
        public Player LocalPlayer { get { return localPlayer; } }
        public Player RemotePlayer { get { return remotePlayer; } }
        public Player StartingPlayer { get { return startingPlayer; } }
        public Player ActivePlayer { get { return activePlayer; } }
    }
}

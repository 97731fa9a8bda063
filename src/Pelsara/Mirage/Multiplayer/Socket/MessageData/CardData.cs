/*
 * Plain data record for a card entry received in socket messages.
 */
namespace Pelsara.Mirage.Multiplayer.Socket.MessageData
{
    public class CardData
    {
        public string id;
        public string tId;
        public int lvl;
        public int mc;
        public int str;
    }
}

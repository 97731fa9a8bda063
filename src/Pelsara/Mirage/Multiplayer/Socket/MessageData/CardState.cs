namespace Pelsara.Mirage.Multiplayer.Socket.MessageData
{
    /// <summary>
    /// Old card state, obsolate:
    /// We now use a second layer of abstraction between
    /// card + card template that we don't need to keep in
    /// the public game state any more.
    /// </summary>
    public class CardState
    {

        public string cardId;
        public string templateId;

    }
}

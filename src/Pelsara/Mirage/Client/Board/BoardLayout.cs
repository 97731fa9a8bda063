namespace Pelsara.Mirage.Client.Board
{
    /// <summary>
    /// The board configurations; each value + 1 is the build index of its environment scene.
    /// </summary>
    public enum BoardLayout
    {
        /// <summary>
        /// Order matters: Neutral_4x5 (0) loads build index 1, and Counter_4x4 (9) loads build
        /// index 10.
        /// </summary>
        Neutral_4x5,
        Preserve,
        Swarm,
        Besiege,
        Counter,
        Neutral_4x4,
        Preserve_4x4,
        Swarm_4x4,
        Besiege_4x4,
        Counter_4x4
    }
}

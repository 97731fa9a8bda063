/*
 * Unpacks a three-int array into level, experience and base HP, in that order; a null array leaves
 * all three at zero.
 */
namespace Pelsara.Mirage.Multiplayer.Socket.MessageData
{
    public class UserLevelData
    {
        public int level;
        public int experience;
        public int baseHP;

        public UserLevelData(int[] data)
        {
            if (data == null)
                return;

            level = data[0];
            experience = data[1];
            baseHP = data[2];
        }
    }
}

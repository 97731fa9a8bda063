/*
 * Read-only snapshot of a user's profile: name, uid, level, experience, base HP, trophies, current
 * and highest rank, and the offers payload, exposed only through getters. The constructor splits
 * the level array into level, experience and base HP, in that order, and stores the other values
 * as given.
 */
using Pelsara.Mirage.IAP;
using UnityEngine;

namespace Pelsara.Mirage.Multiplayer.Socket.MessageData
{
    public class UserProfileData
    {
        string name;
        string uid;

        int level;
        int experience;
        int baseHP;
        int trophies;

        int rank;
        int highestRank;

        UserProductData offers;

        public UserProfileData(string name, string uid, int[] level, int trophies, int rank, int highestRank, UserProductData offers)
        {
            this.name = name;
            this.uid = uid;
            // An array of any other length is logged as an error and replaced with three zeros, so
            // level, experience and base HP all read 0 instead of the constructor failing on a
            // short array.
            if (level.Length != 3)
            {
                Debug.LogError("User level data is not in correct format");
                level = new int[3];
            }

            this.level = level[0];
            this.experience = level[1];
            this.baseHP = level[2];

            this.trophies = trophies;

            this.rank = rank;
            this.highestRank = highestRank;

            this.offers = offers;
        }

        public string Name
        {
            get { return name; }
        }

        public string Uid
        {
            get { return uid; }
        }

        public int Level
        {
            get { return level; }
        }

        public int Experience
        {
            get { return experience; }
        }

        public int BaseHP
        {
            get { return baseHP; }
        }

        public int Trophies
        {
            get { return trophies; }
        }

        public int Rank
        {
            get { return rank; }
        }

        public int HighestRank
        {
            get { return highestRank; }
        }

        public UserProductData Offers
        {
            get { return offers; }
        }
    }
}

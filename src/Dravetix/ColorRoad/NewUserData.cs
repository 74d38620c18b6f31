/*
 * Groups a new user's player, inventory, state and version objects in one holder.
 */
using System;
using UnityEngine;

namespace Dravetix.ColorRoad
{
    public class NewUserData
    {
        public Player player;
        public Inventory inventory;
        public State state;
        public Version version;
    }
}

/*
 * Holds one document version number each for the player, inventory, state and version parts.
 */
using Lidgren.Network;
using UnityEngine;

namespace Dravetix.ColorRoad
{
    public class Metadata
    {
        public int playerDocVersion;
        public int inventoryDocVersion;
        public int stateDocVersion;
        public int versionDocVersion;
    }
}

/*
 * Abstract base exposing a container's tile data list, its holder object and a tile repositioning
 * call.
 */
using System.Collections.Generic;
using UnityEngine;

namespace RalvoNo
{
    public abstract class TilesContainer
    {
        protected TilesContainer()
        {
        }
        public abstract List<TileData> TileDatas { get; }
        public abstract GameObject TilesHolder { get; }
        public abstract void RefreshTilesPosition();
    }
}

/*
 * Describes how one tile is created and measured; instances come from TileDataBuilder or Clone,
 * because the constructor is private. InstanciateTile creates the instance either from
 * CreateGameObjectDelegate or as a section loaded from the container's prefab path. It then
 * parents the instance under the container's holder at zero position and unit scale. GetSize then
 * measures that instance, and Dispose runs the destroy callback that section creation stores.
 */
using System;
using SmoothMoves;
using UnityEngine;
using DorviLor;

namespace RalvoNo
{
    public class TileData : IDisposable
    {
        public Func<Component> CreateGameObjectDelegate;
        public float PositionOffsetX;
        public float PositionOffsetY;
        public object SectionParameters;
        public Component TileInstance;
        /// <summary>
        /// Values above -1 replace the measured size on that axis in GetSize; -1 leaves that axis
        /// measured.
        /// </summary>
        public float MinimumHeight = -1;
        public float MinimumWidth = -1;
        /// <summary>
        /// Both flags are passed to the bounds measurement in GetSize.
        /// </summary>
        public bool SizeIgnoreDeactivate = true;
        public bool SizeRecursive = true;
        public TilePivot TilesPivot = TilePivot.MiddleCenter;
        public Vector2 TilesSpacing = Vector2.zero;
        /// <summary>
        /// Set only by CreateSection, so Dispose does nothing for tiles made by
        /// CreateGameObjectDelegate.
        /// </summary>
        private Action _destroyGameObjectDelegate;

        private TileData()
        {
        }

        public void Dispose()
        {
            if (_destroyGameObjectDelegate != null)
            {
                _destroyGameObjectDelegate();
            }
        }

        public TileData Clone()
        {
            // Shallow copy: the clone shares TileInstance, SectionParameters and the delegates,
            // including any stored destroy callback.
            return (TileData) MemberwiseClone();
        }

        public Vector2 GetSize()
        {
            // TileInstance must already exist, so call InstanciateTile first.
            return GetSize(TileInstance.gameObject);
        }

        public void InstanciateTile(TilesContainerData tilesContainerData)
        {
            // A custom factory takes precedence; otherwise a section is built from the container's
            // prefab path and section id.
            if (CreateGameObjectDelegate == null)
            {
                TileInstance = CreateSection(tilesContainerData);
            }
            else
            {
                TileInstance = CreateGameObjectDelegate();
            }
            Transform tempTransform = TileInstance.gameObject.transform;
            // Whatever the source, the instance is parented under the holder and reset to its
            // origin at unit scale.
            tempTransform.parent = tilesContainerData.TilesHolder.transform;
            tempTransform.localPosition = Vector3.zero;
            tempTransform.localScale = Vector3.one;
        }
        private Component CreateSection(TilesContainerData tilesContainerData)
        {
            ISection section;
            // Paths starting with "Prefabs/Sections/" go through SectionUtilities; any other path
            // goes through ModelLocator, the only branch that receives SectionParameters.
            if (tilesContainerData.PrefabPath.StartsWith("Prefabs/Sections/"))
            {
                var sectionDefinition = SectionUtilities.CreateSection(tilesContainerData.TilesHolder, tilesContainerData.SectionId, tilesContainerData.PrefabPath);
                _destroyGameObjectDelegate = sectionDefinition.TryDestroyPrefab;
                section = sectionDefinition.Section;
            }
            else
            {
                DorviLor.SectionDefinition sectionDefinition = ModelLocator.instance.CreateSection(tilesContainerData.TilesHolder, tilesContainerData.SectionId, tilesContainerData.PrefabPath, SectionParameters);
                _destroyGameObjectDelegate = sectionDefinition.TryDestroyPrefab;
                section = sectionDefinition.Section;
            }
            // Either branch yields an ISection, cast to MonoBehaviour to serve as the tile
            // component.
            return (MonoBehaviour) section;
        }

        private Vector2 GetSize(GameObject gameObject)
        {
            Vector2 size;
            // With both minimums set, the size is fixed and nothing is measured. Otherwise the
            // bounds are measured and each set minimum overrides its axis, larger or smaller:
            // MinimumWidth 120 with measured (100, 80) gives (120, 80).
            if (MinimumWidth > -1 && MinimumHeight > -1)
            {
                size = new Vector2(MinimumWidth, MinimumHeight);
            }
            else
            {
                size = gameObject.GetBounds(SizeIgnoreDeactivate, SizeRecursive).size;
                if (MinimumWidth > -1)
                {
                    size.x = MinimumWidth;
                }
                if (MinimumHeight > -1)
                {
                    size.y = MinimumHeight;
                }
            }
            return size;
        }
        public class TileDataBuilder
        {
            /// <summary>
            /// Each With call changes this one instance, and Build returns it rather than a copy,
            /// so later With calls still change the built TileData.
            /// </summary>
            private readonly TileData _tileData;
            private TileDataBuilder()
            {
                _tileData = new TileData();
            }
            public static TileDataBuilder New()
            {
                return new TileDataBuilder();
            }
            public TileDataBuilder WithCreateGameObjectDelegate(Func<Component> createGameObjectDelegate)
            {
                _tileData.CreateGameObjectDelegate = createGameObjectDelegate;
                return this;
            }
            public TileDataBuilder WithTilesSpacing(Vector2 tilesSpacing)
            {
                _tileData.TilesSpacing = tilesSpacing;
                return this;
            }
            public TileDataBuilder WithTilePivot(TilePivot tilePivot)
            {
                _tileData.TilesPivot = tilePivot;
                return this;
            }
            public TileDataBuilder WithMinimumWidth(float minimumWidth)
            {
                _tileData.MinimumWidth = minimumWidth;
                return this;
            }
            public TileDataBuilder WithMinimumHeight(float minimumHeight)
            {
                _tileData.MinimumHeight = minimumHeight;
                return this;
            }
            public TileDataBuilder WithPositionOffsetX(float positionOffsetX)
            {
                _tileData.PositionOffsetX = positionOffsetX;
                return this;
            }
            public TileDataBuilder WithPositionOffsetY(float positionOffsetY)
            {
                _tileData.PositionOffsetY = positionOffsetY;
                return this;
            }
            public TileDataBuilder WithSectionParameters(object sectionParameters)
            {
                _tileData.SectionParameters = sectionParameters;
                return this;
            }
            public TileDataBuilder WithSizeRecursive(bool sizeRecursive)
            {
                _tileData.SizeRecursive = sizeRecursive;
                return this;
            }
            public TileDataBuilder WithSizeIgnoreDeactivate(bool sizeIgnoreDeactivate)
            {
                _tileData.SizeIgnoreDeactivate = sizeIgnoreDeactivate;
                return this;
            }
            public TileData Build()
            {
                return _tileData;
            }
        }
    }
}

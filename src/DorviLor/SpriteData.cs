using System;
using System.Linq;
using UnityEngine;

namespace DorviLor
{
    /// <summary>
    /// Store and give functionality for tk2dSprite changes.
    /// </summary>
    [Serializable]
    public class SpriteData
    {
        public string SpriteId;
        [SerializeField]
        private tk2dSpriteCollectionData _spriteCollectionData;
        [SerializeField]
        private string _collectionId;

        /// <summary>
        /// Storing the collection's name too keeps the lookup by array working when this object is
        /// built from a direct reference.
        /// </summary>
        public SpriteData(tk2dSpriteCollectionData spriteCollectionData, string spriteId) : this(spriteCollectionData.name, spriteId)
        {
            this._spriteCollectionData = spriteCollectionData;
        }

        public SpriteData(string collectionId, string spriteId)
        {
            this._collectionId = collectionId;
            this.SpriteId = spriteId;
        }

        public bool HasData
        {
            get
            {
                // Data counts as present when either a collection reference or an id is set, and a
                // sprite id is set as well.
                return (this._spriteCollectionData != null || !String.IsNullOrEmpty(this._collectionId)) && !String.IsNullOrEmpty(SpriteId);
            }
        }

        /// <summary>
        /// Set a collider in your Scene
        /// </summary>
        /// <param name="container">The collider that receive the collection</param>
        /// <param name="spriteCollectionDatas">The collections arraw</param>
        public void SetSprite(BoxCollider container, tk2dSpriteCollectionData[] spriteCollectionDatas)
        {
            var gameObj = container.gameObject;
            var sprite = SetSprite(gameObj, spriteCollectionDatas);
            // The scale stretches the untrimmed sprite to the collider's size, so the whole image,
            // transparent margins included, fills the box.
            var bounds = sprite.CurrentSprite.GetUntrimmedBounds().size;
            sprite.scale = new Vector2(container.size.x / bounds.x, container.size.y / bounds.y);
            sprite.Build();
        }

        /// <summary>
        /// Set colection in a GameObject
        /// </summary>
        /// <param name="gameObject">GameObject that receive the collection</param>
        /// <param name="spriteCollectionDatas">The collections arraw</param>
        /// <returns>Return the tk2dSprite</returns>
        public tk2dSprite SetSprite(GameObject gameObject, tk2dSpriteCollectionData[] spriteCollectionDatas)
        {
            tk2dSprite tk2dSprite = gameObject.GetComponent<tk2dSprite>();
            // A tk2dSprite is added when none exists, so the object always ends up with one.
            if (tk2dSprite == null)
            {
                tk2dSprite = gameObject.AddComponent<tk2dSprite>();
            }

            SetSprite(tk2dSprite, spriteCollectionDatas);

            return tk2dSprite;
        }

        /// <summary>
        /// Set colction in a tk2dSprite
        /// </summary>
        /// <param name="tk2DSprite">The tk2dSprite that receive the collection</param>
        /// <param name="spriteCollectionDatas">The collections arraw</param>
        public void SetSprite(tk2dBaseSprite tk2DSprite, tk2dSpriteCollectionData[] spriteCollectionDatas)
        {
            SetSprite(tk2DSprite, GetCollectionData(spriteCollectionDatas));
        }

        /// <summary>
        /// Set the sprite in a tk2dSprite.
        /// </summary>
        /// <param name="tk2DSprite">The tk2dSprite that receive the collection</param>
        /// <param name="spriteCollectionData">The tk2dSpriteCollectionData that connet with the sprite</param>
        public void SetSprite(tk2dBaseSprite tk2DSprite, tk2dSpriteCollectionData spriteCollectionData)
        {
            tk2DSprite.SetSprite(spriteCollectionData, SpriteId);
        }

        /// <summary>
        /// Set the sprite in a tk2dSprite.
        /// </summary>
        /// <param name="tk2DSprite">The tk2dSprite that receive the collection</param>
        public void SetSprite(tk2dBaseSprite tk2DSprite)
        {
            // This overload uses only the stored reference; data built from an id alone needs one
            // of the array overloads.
            if (_spriteCollectionData == null)
            {
                throw new Exception("SpriteCollectionData is null");
            }
            tk2DSprite.SetSprite(_spriteCollectionData, SpriteId);
        }

        public override string ToString()
        {
            return SpriteId + "(" + _collectionId + ")";
        }

        /// <summary>
        /// Return a tk2dSpriteCollectionData from collectionDatas checking the id
        /// </summary>
        /// <param name="collectionDatas">The tk2dSpriteCollectionData arraw</param>
        /// <returns>The collention with the right id</returns>
        private tk2dSpriteCollectionData GetCollectionData(tk2dSpriteCollectionData[] collectionDatas)
        {
            // The first collection whose name matches is used; a missing name throws instead of
            // returning null.
            foreach (var collectionData in collectionDatas)
            {
                if (collectionData.name == _collectionId)
                {
                    return collectionData;
                }
            }
            throw new Exception("CollectionId [" + this._collectionId + "] does not exists in the tk2dSpriteCollectionData array.");
        }
    }
}

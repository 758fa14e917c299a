/*
 * Reuses BoneAnimation model instances per model id, so characters are not instantiated from
 * Resources every time. A static dictionary maps each model id to a BonesQueue that holds free
 * instances and the ones handed out. A request takes a free instance or loads a new one, swaps its
 * first source material for the requested skin, and parents it at zero offset and unit scale. A
 * release finds the queue that handed out the instance, restores its materials, unpauses it,
 * detaches and deactivates it, and returns it to the free list.
 */
using System.Collections.Generic;
using UnityEngine;
using SmoothMoves;

public class CharacterModelsPool
{
	/// <summary>
	/// Static, so one pool is shared by all callers and lasts as long as the app domain.
	/// </summary>
	private static Dictionary<string, BonesQueue> _bones = new Dictionary<string, BonesQueue>();
	
	public static BoneAnimation GetBoneAnimation(string modelId, Transform parent, string skinId)
	{
		return GetBoneAnimation(modelId, parent, GetMaterial(skinId));
	}
	
	public static BoneAnimation GetBoneAnimation(string modelId, Transform parent, Material skin)
	{
		BonesQueue queue;
		if(!_bones.TryGetValue(modelId, out queue))
		{
			queue = new BonesQueue(modelId);
			_bones[modelId] = queue;
		}
		
		return queue.GetBoneAnimation(parent, skin);
	}
	
	public static Material GetMaterial(string skinId)
	{
		// The material is loaded from the "Skins" group of the bundle storage, and its shader is
		// then set to the one found by name.
		Material skin = ModelLocator.instance.bundlesManager.storage.GetObject<Material>(skinId, "Skins");
		skin.shader = Shader.Find("Custom/EtcAlpha");
        return skin;
	}
	
	public static void ReleaseBoneAnimation(BoneAnimation bone)
	{
		// Stops at the first queue that owned the instance. An instance that no queue handed out
		// is ignored.
		foreach(var pair in _bones)
		{
			if(pair.Value.TryReleaseBoneAnimation(bone)){
				break;
			}
		}
	}
	
	public static GameObject CreateModel(string modelId, Transform parent){
		// Not pooled: the path for model id "Knight" is "AnimationModels/KnightModel", while
		// pooled models load "AnimationModels/KnightBoneAnimation".
		GameObject go = Object.Instantiate(Resources.Load("AnimationModels/" + modelId + "Model")) as GameObject;
		go.transform.parent = parent;
		go.transform.localPosition = Vector3.zero;
		go.transform.localScale = Vector3.one;
		return go;
	}
	
	private class BonesQueue
	{
		private List<BoneAnimation> _queue = new List<BoneAnimation>();
		/// <summary>
		/// Instances handed out and not yet released. Only these can be released back into _queue.
		/// </summary>
		private List<BoneAnimation> _locked = new List<BoneAnimation>();
		private string _modelId;
		
		public BonesQueue(string modelId)
		{
			_modelId = modelId;
		}
		
		public BoneAnimation GetBoneAnimation(Transform parent, Material skin)
		{
			BoneAnimation bone = GetFreeBone(skin);
			
			bone.gameObject.SetActive(true);
			bone.gameObject.transform.parent = parent;
			bone.gameObject.transform.localPosition = Vector3.zero;
			bone.gameObject.transform.localScale = Vector3.one;
			return bone;
		}
		
		private BoneAnimation GetFreeBone(Material skin)
		{
			BoneAnimation bAnim;
			// Free instances are taken from the front and released ones are added at the back, so
			// the longest-idle instance is reused first.
			if(_queue.Count > 0)
			{
				bAnim = _queue[0];
				_queue.RemoveAt(0);
			}
			else
			{
				GameObject blackChar = Object.Instantiate(Resources.Load("AnimationModels/" + _modelId + "BoneAnimation")) as GameObject;
				
				blackChar.name = _modelId;
				// Kept across scene loads so that the pooled instance can be reused later.
				Object.DontDestroyOnLoad(blackChar);
				bAnim = blackChar.GetComponent<BoneAnimation>();
			}
			
			// Only the first source material is replaced by the skin. TryReleaseBoneAnimation
			// restores the original materials.
			bAnim.SwapMaterial(bAnim.mMaterialSource[0], skin);
			_locked.Add(bAnim);
			
			return bAnim;
		}
		
		public bool TryReleaseBoneAnimation(BoneAnimation bone)
		{
			for(int i = 0; i < _locked.Count; i++)
			{
				if(bone == _locked[i])
				{
					bone.RestoreOriginalMaterials();
					_locked.RemoveAt(i);
					
					BoneAnimPauseable pauseableBone = bone.gameObject.GetComponent<BoneAnimPauseable>();
					if(pauseableBone!=null)
					{
						// Restores animation states that were frozen while the model was in use,
						// so the next user gets a running model.
						pauseableBone.TryUnpauseBoneAnim();
					}
						
					bone.gameObject.transform.parent = null;
					bone.gameObject.SetActive(false);
					_queue.Add(bone);
					return true;
				}
			}
			
			return false;
		}
	}
}

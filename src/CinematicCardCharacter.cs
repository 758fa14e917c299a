/*
 * Shows a card's 3D character in a cinematic and plays its jump, idle, celebrate and taunt
 * animations. Create must run first. It takes a pooled model by the card's lower-cased animation
 * model id, attaches a pooled bone animation skinned with the card's material id, and hands it to
 * the queue animator the other methods drive. Dispose releases the bone animation to the pool and
 * destroys the model.
 */
using UnityEngine;
using Commons;

public class CinematicCardCharacter : MonoBehaviour, System.IDisposable
{
	public AnimationQueueManager animator;
	
	private CinematicsSection _main;
	
	private ModelData _modelData;
	
	private GameObject _modelGameObject;
	
	public void Create(CinematicsSection main, UserCard card, TimersManager timersManager)
	{
		Create(main, card.Card, timersManager);
	}
	
	public void Create(CinematicsSection main, Card card, TimersManager timersManager)
	{
		_main = main;
		
		string modelId = card.AnimationModel.ToLower();
		
		_modelGameObject = CharacterModelsPool.CreateModel(modelId, transform);             
		
		CreateBoneAnim(timersManager, modelId, card.MaterialId);
	}
	
	private void CreateBoneAnim(TimersManager timersManager, string modelId, string skinId)
	{
		_modelData = _modelGameObject.GetComponent<ModelData>();
		_modelData.boneAnim = CharacterModelsPool.GetBoneAnimation(modelId, _modelGameObject.transform, skinId);
		_modelData.FillPositionData();
		animator.Init(timersManager);
		animator.anims = _modelData.boneAnim;
	}
	
	public void JumpForward(System.Action endedAnimation)
	{
		// Clearing drops any queued animations before the jump is added.
		animator.ClearQueue();
		animator.Create(_modelData.ACTION_JUMPFORWARD, endedAnimation);
	}
	
	public void QueueIdle()
	{
		// Appends without clearing, so idle follows whatever is already queued; DoIdle clears
		// first.
		animator.Create(_modelData.ACTION_IDLE, null, true);
	}
	
	public void DoIdle()
	{
		animator.ClearQueue();
		QueueIdle();
	}
	
	public void JumpBack(System.Action endedAnimation)
	{
		animator.ClearQueue();
		animator.Create(_modelData.ACTION_JUMPBACK, endedAnimation, true);
	}
	
	public void setVisible(bool enabled)
	{
		_modelData.boneAnim.renderer.enabled = enabled;
	}
	
	public void DoCelebrateAnim()
	{
		animator.ClearQueue();
		// Plays straight on the bone animation, outside the queue that was just emptied.
		_modelData.boneAnim.Play(_modelData.ACTION_CELEBRATING);
	}
	
	public void DoTauntAnim()
	{
		animator.ClearQueue();
		// PingPong makes the weakened clip play forward and back repeatedly instead of stopping.
		_modelData.boneAnim[_modelData.ACTION_WEAKENED].wrapMode = WrapMode.PingPong;
		_modelData.boneAnim.Play (_modelData.ACTION_WEAKENED);
	}
	
	public void Dispose()
	{
		if (_modelData != null && _modelData.boneAnim != null)
		{
			CharacterModelsPool.ReleaseBoneAnimation(_modelData.boneAnim);
			_modelData.boneAnim = null;
		}
		
		if (_modelGameObject != null)
		{
			Destroy(_modelGameObject);
		}
		
		// With the fields set to null, a second Dispose finds nothing and does nothing.
		_modelGameObject = null;
		_modelData = null;
	}
}

using UnityEngine;
using RalvoNo;

/// <summary>
/// Settings for GroupComponent; FixedSize is used only when the strategy is neither SizeOfContent
/// nor SizeOfGreatest.
/// </summary>
public class GroupComponentData : AbstractComponentData {
	public ContentLayout ContentLayout;
	/// <summary>
	/// Como a real lista vai estar posicionada em relação ao ponto do gameobject
	/// </summary>
	public TextAnchor Anchor;
	/// <summary>
	/// Como o tamanho da lista será definido
	/// </summary>
	public GroupSizeStrategy GroupStrategySize;
	/// <summary>
	/// Se o tamanho for fixo, qual?
	/// </summary>
	public float FixedSize;
	/// <summary>
	/// Padding interno (entre a série de objetos)
	/// </summary>
	public float ContentInnerPadding;
}

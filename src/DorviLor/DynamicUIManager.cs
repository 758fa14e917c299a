using UnityEngine;

namespace DorviLor
{
	/// <summary>
	/// Este scripts se agrega a un objeto para que redimensione y actualice la
	/// pasicion de los objetos que agregamos en esta clase.
	/// </summary>
	public class DynamicUIManager : MonoBehaviour
	{
		public AutoResizer[]   dynamicSizeObjs;
		public ObjectAnchor[]  dynamicPosObjs;
		public Button[]        dynamicButtons;

		public void RefreshDynamicObjects()
		{
			int i          = -1;
			// Anchors are refreshed both before and after resizing, because sizes change what
			// anchors depend on. Button colliders go last so they match the final layout.
			while (++i < dynamicPosObjs.Length) 
			{
				dynamicPosObjs[i].Refresh();
			}

			i = -1;
			while (++i < dynamicSizeObjs.Length) 
			{
				dynamicSizeObjs[i].Refresh();
			}

			i = -1;
			while (++i < dynamicPosObjs.Length) 
			{
				dynamicPosObjs[i].Refresh();
			}
			
			i = -1;
			while (++i < dynamicButtons.Length) 
			{
				dynamicButtons[i].RefreshCollider();
			}
		}
	}
}

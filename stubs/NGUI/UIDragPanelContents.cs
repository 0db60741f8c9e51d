// Stands in for the NGUI library: drags the draggable panel it sits in (OnDrag from UICamera.Notify).
using UnityEngine;

public class UIDragPanelContents : MonoBehaviour
{
	public UIDraggablePanel draggablePanel;

	void OnDrag (Vector2 delta)
	{
		if (draggablePanel == null) draggablePanel = NGUITools.FindInParents<UIDraggablePanel>(gameObject);
		if (enabled && draggablePanel != null) draggablePanel.Drag(delta);
	}
}

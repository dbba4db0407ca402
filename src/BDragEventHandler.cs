using UnityEngine;
using UnityEngine.EventSystems;

///basically just says that there was a drag event somewhere in the ui
public class BDragEventHandler : MonoBehaviour, IDragHandler, IEndDragHandler
{
	#region IDragHandler implementation

	public void OnDrag (PointerEventData eventData)
	{
		// Forwards to onDrag on this object and its parents; with no receiver nothing happens.
		SendMessageUpwards("onDrag", SendMessageOptions.DontRequireReceiver);
	}

	#endregion

	#region IEndDragHandler implementation

	public void OnEndDrag (PointerEventData eventData)
	{
		// Sent separately, so receivers can tell when a drag has finished.
		SendMessageUpwards("onDragEnded", SendMessageOptions.DontRequireReceiver);
	}

	#endregion

	
}

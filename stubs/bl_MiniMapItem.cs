// A plain stand-in for the outside minimap asset's item, not the asset: it only keeps whether its icon
// was hidden or removed.
using UnityEngine;

public class bl_MiniMapItem : MonoBehaviour
{
    public bool hidden, removed;

    public void HideItem() {
        hidden = true;
    }

    public void DestroyItem(bool immediate) {
        removed = true;
    }
}

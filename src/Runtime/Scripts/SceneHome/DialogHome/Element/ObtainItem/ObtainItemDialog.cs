/*
 * Shows a list of obtained items with an optional banner for where they came from. SetInfo reuses
 * pooled icons, creates more only when the item count exceeds the pool, and opens the dialog.
 * Tapping an icon opens ItemDetailDialog for that item.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class ObtainItemDialog : DialogScale
{
    /// <summary>
    /// Values from Dungeon upward start at 0 and index acquisitionObject. None, at -1, matches no
    /// banner.
    /// </summary>
    public enum Types
    {
        None = -1,
        Dungeon,  
        Fishing,
        Achieve,
        Wood,
        Blacksmith,
    }

    [SerializeField]
    private GameObject iconPrefab;

    [SerializeField]
    private GameObject content;

    [SerializeField]
    private GameObject[] acquisitionObject;

    [SerializeField]
    private GameObject acquisitionBack;

    [SerializeField]
    private ItemDetailDialog idd;

    private List<ObtainItemIcon> iconList = new List<ObtainItemIcon>();

    public override void Initialize()
    {
        base.Initialize();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
    }

    public override void CreatePrefab()
    {
        base.CreatePrefab();
    }

    public void SetInfo(Types type, params ItemAddData[] _items)
    {
        // Null or empty input returns without opening the dialog.
        if (_items == null || _items.Length == 0)
        {
            return;
        }

        for (int i = 0, j = this.acquisitionObject.Length; i < j; ++i)
        {
            this.acquisitionObject[i].SetActive((int)type == i);
        }
        this.acquisitionBack.SetActive(type != Types.None);

        for (int k = 0, l = _items.Length; k < l; ++k)
        {
            // With a pool of 2 and 4 items, icons 2 and 3 are instantiated and get the click
            // handler once, and later calls reuse them.
            if (this.iconList.Count <= k) {
                GameObject icon = GameObject.Instantiate(this.iconPrefab);
                // Passing false keeps the prefab's local layout values under content instead of
                // preserving its world position.
                icon.transform.SetParent(this.content.transform, false);
                this.iconList.Add(icon.GetComponent<ObtainItemIcon>());
                this.iconList[k].SetClickAction(this.ClickIcon);
            }
            this.iconList[k].gameObject.SetActive(true);
            this.iconList[k].SetInfo(_items[k]);
        }

        // Pool entries beyond the item count are hidden, so 5 pooled icons and 3 items hide icons
        // 3 and 4.
        for (int k = _items.Length, l = this.iconList.Count; k < l; ++k)
        {
            this.iconList[k].gameObject.SetActive(false);
        }

        this.Open();
    }

    private void ClickIcon(int _mstType, int _mstId, int _volume)
    {
        this.idd.SetInfo(_mstType, _mstId, _volume);
    }
}

/*
 * Shows where an item can be obtained by filling a pooled list of node rows under `_content`, one
 * row per positive drop-spot slot (1 to 3) of a `MstItemDto`. `Initialize` must run first: it
 * builds `SearchItemIcons`, which each node reads by drop-spot value when it is filled. The public
 * dialog and `buildingCreator` fields are read by the nodes, which open or close those dialogs on
 * click. Rows are reused across searches and surplus rows are hidden rather than destroyed.
 */
using System.Collections.Generic;
using UnityEngine;

public class SearchItemDialog : DialogScale
{
    public BuildingCreator buildingCreator;
    public QuestAreaDialog questAreaDialog;
    public SummonDialog summonDialog;
    public ExtraDialog extraDialog;
    public ItemDialog itemDialog;
    public ItemDetailDialog itemDetailDialog;

    [SerializeField]
    private GameObject _content;

    public uTools.uTweenPosition tweenPos;

    /// <summary>
    /// Indexed by the raw drop-spot value, not by slot, so entry 4 is the icon for drop spot 4; an
    /// empty name in `SearchItemIconsName` leaves a null entry.
    /// </summary>
    public Sprite[] SearchItemIcons { get; private set; }
    [SerializeField]
    private int itemId;

    [SerializeField]
    private SearchItemDialogNode _node;
    /// <summary>
    /// Pool of node rows kept across searches; its first `count` entries are the rows shown for the
    /// latest item.
    /// </summary>
    private List<SearchItemDialogNode> _nodeList;

    /// <summary>
    /// Number of rows filled by the latest `ItemSearch(MstItemDto)`; the hide loop then carries it
    /// up to the pool size.
    /// </summary>
    private int count;

    [SerializeField]
    private string[] SearchItemIconsName;

    public override void Initialize()
    {
        base.Initialize();
        // Sprites are loaded once, at the same index as their name, from the `symbol_` prefixed
        // path under `Resources`.
        if (this.SearchItemIconsName != null && this.SearchItemIconsName.Length > 0)
        {
            this.SearchItemIcons = new Sprite[this.SearchItemIconsName.Length];
            for (int i = 0, n = this.SearchItemIconsName.Length; i < n; i++)
            {
                if (!string.IsNullOrEmpty(this.SearchItemIconsName[i]))
                {
                    this.SearchItemIcons[i] = Resources.Load<Sprite>("AssetBundle/Common/Image/UI/Symbol/symbol_" + this.SearchItemIconsName[i], string.Empty);
                }
            }
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();
    }

    public override void CreatePrefab()
    {
        base.CreatePrefab();
    }

    private void Update()
    {
        // Pressing Return reruns the integer-id search with the serialized `itemId`.
        if (Input.GetKeyDown(KeyCode.Return))
        {
            this.ItemSearch(this.itemId);
        }
    }

    /// <summary>
    /// アイテム入手方法を調べる
    /// </summary>
    /// <param name="_itemId">_item identifier.</param>
    public void ItemSearch(int _itemId)
    {
        // Fetches the reward rows for type 2 and this id, then collects each distinct `group`
        // value once, with the first occurrence winning. For example, groups 5, 5, 8 give the list
        // 5, 8.
        var list = CityDataManager.LoadMstRewardPercentFromTypeAndTypeId(2, _itemId);
        var keyDropSpotList = new List<int>();

        for (int i = 0, n = list.Length; i < n; i++)
        {
            if (keyDropSpotList.IndexOf(list[i].group) < 0)
            {
                keyDropSpotList.Add(list[i].group);
            }
        }
    }

    public void SearchItemPiece(int _mstType, int _mstId)
    {
        // Resolves the master item for the type and id, then runs the DTO search; a null result
        // returns there without touching the rows.
        this.ItemSearch(CityDataManager.LoadMstItemFromInt(_mstType, _mstId));
    }

    /// <summary>
    /// アイテム入手方法を調べる
    /// </summary>
    /// <param name="mid">Mid.</param>
    public void ItemSearch(MstItemDto mid)
    {
        if (mid == null)
        {
            return;
        }

        // While the inherited `initialize` flag is set, `OnEnable` is run here before the rows are
        // built.
        if (this.initialize)
        {
            this.OnEnable();
        }

        if (this._nodeList == null)
        {
            this._nodeList = new List<SearchItemDialogNode>();
        }

        // Slots 1 to 3 map to `drop_spot_1` to `drop_spot_3`; a slot whose value is 0 or below
        // gets no row. For example, spots 4, 0 and 9 fill two rows, for slots 1 and 3.
        this.count = 0;
        for (int i = 1, n = 4; i < n; i++)
        {
            if ((i == 1 && mid.drop_spot_1 <= 0) || (i == 2 && mid.drop_spot_2 <= 0) || (i == 3 && mid.drop_spot_3 <= 0))
            {
                continue;
            }

            SearchItemDialogNode node = null;

            // Reuses the pooled row at position `count`, or clones the `_node` template when the
            // pool is too short. A clone that fails, or that has no node component, skips the slot
            // without consuming a row.
            if (this._nodeList.Count <= this.count || this._nodeList[this.count] == null)
            {
                GameObject go = GameObject.Instantiate(this._node.gameObject);

                if (go)
                {
                    node = go.GetComponent<SearchItemDialogNode>();
                    if (!node)
                    {
                        continue;
                    }

                    this._nodeList.Add(node);
                }
                else
                {
                    continue;
                }
            }
            else
            {
                node = this._nodeList[this.count];
            }

            // Reparenting under `_content` and resetting the scale keep a freshly cloned row from
            // keeping the template's transform.
            node.transform.SetParent(this._content.transform);
            node.transform.SetLocalScale(Vector3.one);
            this.SetInfo(node, mid, i);

            node.gameObject.SetActive(true);
            this.count++;
        }

        // Deactivates every pooled row past those just filled. For example, with 3 pooled rows and
        // 2 filled, only the third is hidden.
        for (int i = this._nodeList.Count; this.count < i; this.count++)
        {
            var node = this._nodeList[this.count];
            if (node == null)
            {
                continue;
            }

            node.gameObject.SetActive(false);
        }
    }

    private void SetInfo(SearchItemDialogNode node, MstItemDto mid, int i)
    {
        // Passes the spot type, spot number and label of the chosen slot to the node; an `i`
        // outside 1 to 3 leaves the node unchanged.
        if (i == 1)
        {
            node.SetInfo(mid.drop_spot_1, mid.drop_spot_no_1, mid.string1, this);
        }
        else if (i == 2)
        {
            node.SetInfo(mid.drop_spot_2, mid.drop_spot_no_2, mid.string2, this);
        }
        else if (i == 3)
        {
            node.SetInfo(mid.drop_spot_3, mid.drop_spot_no_3, mid.string3, this);
        }
    }
}

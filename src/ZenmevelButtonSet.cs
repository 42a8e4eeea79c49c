/*
 * Shows a list of items as a vertical scroll view of equal-height buttons. Callers set the items
 * and optional delegates for label, style, click and mouseover. Render lays out one row per item,
 * asks the delegates for each row's text and style, draws the label through ZenmevelGUIManager,
 * and tests mouseover in screen coordinates. A click is recorded during the loop and reported only
 * after the scroll view is closed.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A scrolling column of buttons, one for each item
/// </summary>
/// <typeparam name="ItemType"></typeparam>
public class ZenmevelButtonSet<ItemType> : AbstractZenmevelControl
{
    private List<ItemType> items = new List<ItemType>();

    private ZenmevelButtonSetItemClicked<ItemType> itemClickedDelegate;
    private ZenmevelButtonSetItemToGUIContentDelegate<ItemType> itemToGUIContentDelegate;
    private ZenmevelGetGUIStyleForItemDelegate<ItemType> getGUIStyleForItemDelegate;
    private ZenmevelButtonSetItemMouseoverDelegate<ItemType> itemMouseoverDelegate;

    /// <summary>
    /// Row height in pixels. The scroll content is this height times the item count, but never less
    /// than the control's own height.
    /// </summary>
    private int heightPerItem = 26;
    private Vector2 scrollPosition;

    public void SetItems(IEnumerable<ItemType> Items)
    {
        this.items.Clear();
        // A null sequence leaves the list empty instead of failing.
        if (Items != null)
            this.items.AddRange(Items);
    }

    public void SetItemClickedDelegate(ZenmevelButtonSetItemClicked<ItemType> NewItemClickedDelegate)
    {
        this.itemClickedDelegate = NewItemClickedDelegate;
    }
    public void SetItemToGUIContentDelegate(ZenmevelButtonSetItemToGUIContentDelegate<ItemType> NewItemToGUIContentDelegate)
    {
        this.itemToGUIContentDelegate = NewItemToGUIContentDelegate;
    }
    public void SetGetGUIStyleForItemDelegate(ZenmevelGetGUIStyleForItemDelegate<ItemType> NewGetGUIStyleForItemDelegate)
    {
        this.getGUIStyleForItemDelegate = NewGetGUIStyleForItemDelegate;
    }
    public void SetItemMouseoverDelegate(ZenmevelButtonSetItemMouseoverDelegate<ItemType> NewItemMouseoverDelegate)
    {
        this.itemMouseoverDelegate = NewItemMouseoverDelegate;
    }
    public void SetHeightPerItem(int HeightPerItem)
    {
        this.heightPerItem = HeightPerItem;
    }

    public override void Render(Rect ParentBounds, Vector2 EffectiveScrollPosition, Vector3 MousePositionFromTopLeft)
    {
        Rect Bounds = this.GetBounds(ParentBounds);
        Rect AbsBounds = this.GetAbsoluteBounds(ParentBounds);
        // Rows are 20 pixels narrower than the control, so bounds 200 wide give rows 180 wide.
        float innerWidth = Bounds.width - 20;
        // With 10 items at 26 pixels the rows need 260, so in a control 200 high the view is 260
        // high and scrolls; with 5 items it stays 200 high.
        Rect viewRect = new Rect(0, 0, innerWidth, System.Math.Max(Bounds.height, this.heightPerItem * this.items.Count));

        this.scrollPosition = GUI.BeginScrollView(Bounds, this.scrollPosition, viewRect);
        // Only the last clicked row of the pass is kept. The separate flag lets a null or default
        // item still count as clicked.
        ItemType clickedItem = default(ItemType);
        bool wasClicked = false;
        float propY = 0;
        foreach (ItemType Item in this.items)
        {
            // Without a label delegate, a pooled GUIContent is filled from ToString. In both cases
            // the content is released to the manager's pool after its text is drawn, so a
            // delegate's result gets pooled as well.
            GUIContent Content = this.itemToGUIContentDelegate == null ?
                ZenmevelGUIManager.Instance.GetNextFreeGUIContent(Item.ToString()) : this.itemToGUIContentDelegate(Item);
            // A null style, whether no delegate is set or the delegate returns null, means the
            // default button skin.
            GUIStyle style = this.getGUIStyleForItemDelegate == null ? null : this.getGUIStyleForItemDelegate(Item);

            Rect itemRect = new Rect(0, propY, innerWidth, this.heightPerItem);
            if (style == null ? GUI.Button(itemRect, string.Empty) : GUI.Button(itemRect, string.Empty, style))
            {
                clickedItem = Item;
                wasClicked = true;
            }
            Rect DrawingRect = itemRect;
            // The label is drawn 2 pixels higher than its row.
            DrawingRect.y -= 2f;
            ZenmevelGUIManager.Instance.DrawTextViaRenderer(DrawingRect, Content.text, FontType.LightNormal, true, true);
            ZenmevelGUIManager.Instance.ReleaseGUIContent(Content);

            //for the mouseover, we need absolute bounds, and need to adjust for the current scroll pos
            itemRect.x += AbsBounds.x;
            itemRect.y += AbsBounds.y - this.scrollPosition.y;
            if (this.itemMouseoverDelegate != null && itemRect.Contains(MousePositionFromTopLeft))
                this.itemMouseoverDelegate(Item);
            // Rows are stacked from the top of the view; the third row starts at 52 with the
            // default height of 26.
            propY += this.heightPerItem;
        }
        GUI.EndScrollView();

        //the clicked delegate may change the items, so it fires after the loop
        if (wasClicked && this.itemClickedDelegate != null)
            this.itemClickedDelegate(clickedItem);
    }
}

/*
 * Shows a scrollable, wrapping grid of buttons, one per item, that toggle independently. It keeps
 * a parallel list of selection flags, where flag i belongs to items[i]. Callers change the items
 * through SetItems, AddItem or RemoveItem, each of which resizes both lists together, and change
 * the flags through the select, clear and memorize/recall methods. Render lays the buttons out
 * left to right in cells of sizePerItem and toggles a flag when its button is clicked. It collects
 * the clicked items and fires the click delegate for them only after the scroll view is closed.
 * Optional delegates supply each item's content and receive mouseover notifications.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// This is a set of buttons. Each one is independent. It's not like a group of radio buttons
/// </summary>
/// <typeparam name="ItemType"></typeparam>
public class ZenmevelButtonToggleSet<ItemType> : AbstractZenmevelControl
{
    /// <summary>
    /// Parallel to selectionStates: both lists are sized together, and every loop below reads
    /// selectionStates by an index taken from items.
    /// </summary>
    private List<ItemType> items = new List<ItemType>();

    //items clicked during the current render, whose click delegates are fired after the drawing loop
    private List<ItemType> clickedItems = new List<ItemType>();

    private List<bool> selectionStates = new List<bool>();

    /// <summary>
    /// Null until the first MemorizeSelectionStates call; it holds only selected items, so
    /// RecallSelectionStates just tests membership with ContainsKey. Items that compare equal share
    /// one key.
    /// </summary>
    private Dictionary<ItemType, bool> rememberedSelectionStates;

    private ZenmevelButtonSetItemClicked<ItemType> itemClickedDelegate;
    private ZenmevelButtonSetItemToGUIContentDelegate<ItemType> itemToGUIContentDelegate;
    private ZenmevelButtonSetItemMouseoverDelegate<ItemType> itemMouseoverDelegate;

    /// <summary>
    /// Content area of the scroll view; Render recomputes its width and height on every call from
    /// childBounds and the item count.
    /// </summary>
    private Rect scrollViewRect;
    private Vector2 scrollPosition;

    public bool AllowMultiSelect = true;
    public bool AlwaysShowScrollbar = true;

    /// <summary>
    /// Cell size for each button. While either dimension is 0, Render gives the scroll content a
    /// height of 10, which is then raised to the control's height, and draws zero-size buttons.
    /// </summary>
    private ZenmevelSize sizePerItem = ZenmevelSize.Create(0, 0);

    /// <summary>
    /// SetItems allows for a null value, and if so will leave the items empty, and will still set up the selection states
    /// </summary>
    /// <param name="Items"></param>
    public void SetItems(IEnumerable<ItemType> Items)
    {
        // A null argument therefore leaves both lists empty rather than keeping the old items, and
        // every added item starts unselected.
        this.items.Clear();
        this.selectionStates.Clear();
        if (Items != null)
        {
            this.items.AddRange(Items);
            while (this.selectionStates.Count < this.items.Count)
            {
                this.selectionStates.Add(false);
            }
        }
    }

    /// <summary>
    /// Remembers which items are currently selected, keyed by the items themselves,
    /// so that RecallSelectionStates can select them again after the items have been replaced
    /// </summary>
    public void MemorizeSelectionStates()
    {
        if (this.rememberedSelectionStates == null)
        {
            this.rememberedSelectionStates = new Dictionary<ItemType, bool>();
        }
        else
        {
            this.rememberedSelectionStates.Clear();
        }

        // Because of the Clear above, only the selection at this call is kept; a selected item
        // listed twice produces one entry.
        for(int i = 0; i < this.selectionStates.Count; i++)
        {
            if (this.selectionStates[i])
                this.rememberedSelectionStates[this.items[i]] = true;
        }
    }
    /// <summary>
    /// Only turns flags on. Items selected now stay selected even if they were not remembered, and
    /// remembered items no longer present are ignored. Matching uses the dictionary's equality, so
    /// replacement objects must compare equal to the memorized ones.
    /// </summary>
    public void RecallSelectionStates()
    {
        if (this.rememberedSelectionStates == null)
            return; //nothing to recall

        for (int i = 0; i < this.items.Count; i++)
        {
            if (this.rememberedSelectionStates.ContainsKey(this.items[i]))
                this.selectionStates[i] = true;
        }
    }

    /// <summary>
    /// In single-select mode the old selection is cleared first. Every position whose item Equals
    /// the argument is marked, so a duplicated item is selected at each occurrence. An item not in
    /// the list changes nothing beyond that clearing.
    /// </summary>
    public void AddSelectedItem(ItemType NewSelectedItem)
    {
        if (!this.AllowMultiSelect)
            this.ClearSelection();

        for (int i = 0; i < this.items.Count; i++)
        {
            if (this.items[i].Equals(NewSelectedItem))
                this.selectionStates[i] = true;
        }
    }
    /// <summary>
    /// With AllowMultiSelect false, each call clears the previous selection. Only the last given
    /// item ends up selected, or none at all if that last item is not in the list.
    /// </summary>
    public void AddSelectedItems(IEnumerable<ItemType> NewSelectedItem)
    {
        foreach(ItemType item in NewSelectedItem)
        {
            AddSelectedItem(item);
        }
    }
    
    /// <summary>
    /// Deselects every equal occurrence; the item itself stays in the list.
    /// </summary>
    public void RemoveSelectedItem(ItemType NewSelectedItem)
    {
        for (int i = 0; i < this.items.Count; i++)
        {
            if (this.items[i].Equals(NewSelectedItem))
                this.selectionStates[i] = false;
        }
    }

    public void ClearSelection()
    {
        for (int i = 0; i < this.items.Count; i++)
        {
            this.selectionStates[i] = false;
        }
    }
    public void SetAllSelected()
    {
        for (int i = 0; i < this.items.Count; i++)
        {
            this.selectionStates[i] = true;
        }
    }
    /// <summary>
    /// Each flag is set on its own, without consulting AllowMultiSelect, so several items can end
    /// up selected in single-select mode.
    /// </summary>
    public void RandomizeSelection()
    {
        for (int i = 0; i < this.items.Count; i++)
        {
            this.selectionStates[i] = Configuration.PermanentRandom.NextBool();
        }
    }

    /// <summary>
    /// NEVER EVER make changes ot this list that will alter the size of it. Doing so will crash the control. Don't do it.
    /// </summary>
    /// <returns></returns>
    public List<ItemType> GetItems()
    {
        // The caller receives the live list, not a copy. selectionStates is resized only by
        // SetItems, AddItem and RemoveItem, so a size change made through this list leaves indexes
        // without a matching flag.
        return this.items;
    }

    public void AddItem(ItemType NewItem)
    {
        this.items.Add(NewItem);
        this.selectionStates.Add(false);
    }
    public void RemoveItem(ItemType ItemToRemove)
    {
        // IndexOf finds only the first equal item, so one call removes that item and the flag at
        // the same index; later duplicates stay.
        int index = this.items.IndexOf(ItemToRemove);
        if (index >= 0)
        {
            this.items.RemoveAt(index);
            this.selectionStates.RemoveAt(index);
        }
    }

    /// <summary>
    /// Lazy iterator: the flags are read as enumeration proceeds, not when the method is called.
    /// </summary>
    public IEnumerable<ItemType> GetSelectedItems()
    {
        for(int i = 0; i < this.items.Count; i++)
        {
            if (this.selectionStates[i])
                yield return this.items[i];
        }
    }

    /// <summary>
    /// Counts with a full pass on every read.
    /// </summary>
    public int SelectedItemCount
    { 
        get
        {
            int count = 0;
            for (int i = 0; i < this.items.Count; i++)
            {
                if (this.selectionStates[i])
                    count++;
            }
            return count;
        }
    }
    public int TotalItemCount
    {
        get
        {
            return items.Count;
        }
    }

    public void SetSizePerItem(ZenmevelSize SizePerItem)
    {
        this.sizePerItem = SizePerItem;
    }

    public void SetItemClickedDelegate(ZenmevelButtonSetItemClicked<ItemType> NewItemClickedDelegate)
    {
        this.itemClickedDelegate = NewItemClickedDelegate;
    }
    public void SetItemToGUIContentDelegate(ZenmevelButtonSetItemToGUIContentDelegate<ItemType> NewItemToGUIContentDelegate)
    {
        this.itemToGUIContentDelegate = NewItemToGUIContentDelegate;
    }
    public void SetItemMouseoverDelegate(ZenmevelButtonSetItemMouseoverDelegate<ItemType> NewItemMouseoverDelegate)
    {
        this.itemMouseoverDelegate = NewItemMouseoverDelegate;
    }

    public override void Render(Rect ParentBounds, Vector2 EffectiveScrollPosition, Vector3 MousePositionFromTopLeft)
    {
        Rect Bounds = this.GetBounds(ParentBounds);
        Rect AbsBounds = this.GetAbsoluteBounds(ParentBounds);
        // The content is 20 narrower than childBounds, and the row count follows from that width.
        // Example: 280 wide with items 100 wide gives floor(2.8) = 2 per row; 5 items then need
        // ceil(2.5) = 3 rows, so the height is 3 item heights.
        this.scrollViewRect.width = this.childBounds.width - 20;
        if (this.sizePerItem.Width > 0 && this.sizePerItem.Height > 0)
        {
            float itemsPerRow = Mathf.Floor(this.scrollViewRect.width / this.sizePerItem.Width);
            int ItemsPerColumn = Mathf.CeilToInt(this.items.Count / itemsPerRow);
            this.scrollViewRect.height = this.sizePerItem.Height * ItemsPerColumn;
        }
        else
        {
            this.scrollViewRect.height = 10;
        }

        // The content is never shorter than the visible bounds.
        if (this.scrollViewRect.height < Bounds.height)
            this.scrollViewRect.height = Bounds.height;

        this.scrollPosition = GUI.BeginScrollView(Bounds, this.scrollPosition, this.scrollViewRect, false, this.AlwaysShowScrollbar);
        // Wrapping below uses this width, which is taken from Bounds rather than childBounds.
        float innerWidth = Bounds.width - 20;
        float propY = 0;
        float propX = 0;

        this.clickedItems.Clear();
        GUIContent Content;
        int index = 0;
        bool isOn = false;
        // Unselected buttons use this panel style; selected ones use the skin's default button
        // style.
        GUIStyle offButton = GUI.skin.customStyles[GameDisplay.STYLE_PANEL_TRANS];
        foreach (ItemType Item in this.items)
        {
            Content = null;
            Texture texIfAny = null;
            if (this.itemToGUIContentDelegate == null)
            {
                // Pooled content, handed back through ReleaseGUIContent at the end of the
                // iteration; content from the delegate is released the same way.
                Content = ZenmevelGUIManager.Instance.GetNextFreeGUIContent(Item.ToString());
            }
            else
            {
                Content = this.itemToGUIContentDelegate(Item);
                if (Content.image != null)
                {
                    //have to skip it to avoid issue with the image swelling outside the bounds of the button
                    texIfAny = Content.image;
                    Content.image = null;
                }
            }

            // isOn is read before the click is handled, so this frame still draws the state from
            // before the click.
            isOn = this.selectionStates[index];
            Rect itemRect = new Rect(propX, propY, this.sizePerItem.Width, this.sizePerItem.Height);
            
            if (isOn ?
                GUI.Button(itemRect, string.Empty) :
                GUI.Button(itemRect, string.Empty, offButton))
            {
                // Toggles rather than sets. In single-select mode, clicking the selected item
                // clears every flag and leaves nothing selected, while clicking another item
                // leaves only that one selected.
                bool oldSelectionState = this.selectionStates[index];
                if (!this.AllowMultiSelect)
                    this.ClearSelection();
                this.selectionStates[index] = !oldSelectionState;
                this.clickedItems.Add(Item);
            }
            if (texIfAny != null) //draw the image centered on the button
            {
                // Centers the texture at its own size. Example: a 100-wide button with a 64-wide
                // texture draws it at x + 18.
                float drawingX = itemRect.x + (itemRect.width - texIfAny.width) / 2;
                float drawingY = itemRect.y + (itemRect.height - texIfAny.height) / 2;
                GUI.DrawTexture(
                    new Rect(drawingX, drawingY,
                        texIfAny.width, texIfAny.height), 
                                                                    texIfAny,
                                                                    ScaleMode.ScaleAndCrop,
                                                                    true);
            }
            if (Content.text != null && Content.text != string.Empty)
            {
                Rect DrawingRect = itemRect;
                // Text is drawn 2 units above the button's rectangle.
                DrawingRect.y -= 2f;
                ZenmevelGUIManager.Instance.DrawTextViaRenderer(DrawingRect,
                                                                Content.text,
                                                                FontType.LightNormal,
                                                                true,
                                                                true);
            }

            // Drawn after the image and text, so an unselected button gets the panel style laid
            // over its contents.
            if (!isOn)
                GUI.Box(itemRect, string.Empty, offButton);


            propX += this.sizePerItem.Width;
            // Wraps when the next button would not fit. Example: with innerWidth 280 and items 100
            // wide, propX is 200 after the second button; 200 + 100 > 280, so the third button
            // starts a new row.
            if (propX + this.sizePerItem.Width > innerWidth) //past the right edge, have to line wrap
            {
                propX = 0; //left edge
                propY += this.sizePerItem.Height; //line wrap
            }
            if (Content != null)
                ZenmevelGUIManager.Instance.ReleaseGUIContent(Content);

            // itemRect is in scroll-content space. Adding the control's absolute origin and
            // subtracting the scroll offset makes it comparable with the mouse position. Layout
            // has already advanced, so this shifted copy serves only the hover test.
            itemRect.x += AbsBounds.x - this.scrollPosition.x;
            itemRect.y += AbsBounds.y - this.scrollPosition.y;
            index++;
            if (this.itemMouseoverDelegate != null && itemRect.Contains(MousePositionFromTopLeft))
                this.itemMouseoverDelegate(Item);
        }
        GUI.EndScrollView();


        //cannot modify the itemset INSIDE of the click loop, which contains "foreach" and therefore
        //technically iterates through it.
        foreach (ItemType Item in this.clickedItems)
        {
            // These calls run after EndScrollView, when every flag for this frame has already been
            // updated.
            if (this.itemClickedDelegate != null)
                this.itemClickedDelegate(Item);
        }
    }
}

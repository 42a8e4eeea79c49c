/*
 * A generic single-choice dropdown drawn with Unity IMGUI. Render draws the current selection as a
 * button, and a click makes this control ZenmevelGUIManager's expanded dropdown.
 * RenderPopupContent places the list above or below the button and queues a window whose callback,
 * WindowFunctionCall, draws scrollable rows. Each item is shown through ToString or through the
 * item delegate's string, Texture2D or GameImage row. Render has to run first so the saved bounds
 * and mouse position are current.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ZenmevelSingleSelectDropdown<ItemType>: AbstractZenmevelControl //we could have this do multiple as well, and just return a list, or array
{
    //items
    private List<ItemType> items = new List<ItemType>(); //these must have toString called on them. they must also have == supported
    //we will display the selected one, by doing a lookup, and then there will be a drop-down to choose
    private int selectedIndex = -1;
    /// <summary>
    /// Row height in the popup; it starts at -1 and is used directly for row and popup height, so
    /// SetHeightPerItem needs to be called before the list opens.
    /// </summary>
    private int heightPerItem = -1;
    //presentation
    public GUIStyle OverrideGUIStyle;
    private bool autoSizesToItems = false;
    public bool IncludeClearingButtonInDropdown;
    //misc
    private ZenmevelSingleSelectSelectionChangedDelegate<ItemType> selectionChangedDelegate;

    private ZenmevelSingleSelectItemDelegate<ItemType> itemDelegate;
    private ZenmevelSingleSelectItemMouseoverDelegate<ItemType> itemMouseoverDelegate;
    
    /// <summary>
    /// Screen-space bounds of the button from the last Render, already shifted by the scroll
    /// offset; RenderPopupContent anchors the popup to them.
    /// </summary>
    private Rect lastAbsBounds = new Rect();
    private Vector3 lastMousePositionFromTopLeft;
    
    //we very much need a scroll view at the top, as we might have a LOT of items
    private Rect scrollViewRect = new Rect();//separate, because internally scrolled
    /// <summary>
    /// Scroll offset of the popup list, carried between frames through GUI.BeginScrollView.
    /// </summary>
    private Vector2 scrollPosition = Vector2.zero;
    public int WindowID = 0;
    private int maxPossibleHeight = -1;
    private Rect popupBounds;
    GUI.WindowFunction windowFunction;
    private Rect windowBoxBounds;
    /// <summary>
    /// Each instance takes its own WindowID from the manager, so queued popup windows don't share
    /// an ID.
    /// </summary>
    public ZenmevelSingleSelectDropdown()//had to change this because else we would get the same ID for all dropdowns we created
    {
        this.WindowID = ZenmevelGUIManager.GetNextWindowID();
    }
    //methods
    public void SetItems(IEnumerable<ItemType> Items)
    {
        // Replacing the items always clears the selection, and a null sequence leaves the list
        // empty.
        items.Clear();
        if (Items != null)
            items.AddRange(Items);

        //select nothing initially
        selectedIndex = -1;

        //automatically size the control based on the contents, if asked
        if( AutoSizesToItems )
        {
            float largestWidth = 0, largestHeight = 0;
            foreach (ItemType thisItem in items)
            {
                Vector2 contentSize = new Vector2();
                object content;
                if (itemDelegate != null)
                    content = itemDelegate( thisItem );
                else
                    content = thisItem == null ? null : thisItem.ToString();
                if( content != null )
                {
                    if( content is Texture2D asTexture )
                    {
                        contentSize.x = asTexture.width;
                        contentSize.y = asTexture.height;
                    } else if( content is GameImage[] asStack ) {
                        if( asStack.Length > 0 && asStack[0].Texture != null )
                        {
                            // A GameImage stack is measured as the first texture's width times the
                            // count, so three 32x32 images give 96x32; the other textures are not
                            // measured.
                            contentSize.x = asStack[0].Texture.width * asStack.Length;
                            contentSize.y = asStack[0].Texture.height;
                        }
                    }
                    else if (content is string asString)
                    {
                        // Strings are measured as button text; width and height are maximised
                        // separately, so the control is as wide as the widest item and as tall as
                        // the tallest.
                        contentSize = GameDisplay.Instance.renderer.MeasureButtonText( asString );
                    }
                    if (largestWidth < contentSize.x)
                        largestWidth = contentSize.x;
                    if (largestHeight < contentSize.y)
                        largestHeight = contentSize.y;
                }
            }
            // With no items, or only null content, the size becomes 0 by 0.
            SetWidth( largestWidth );
            SetHeight( largestHeight );
        }
    }
    public List<ItemType> GetItems()
    {
        return items;
    }
    public void SetSelectedItem( ItemType NewSelectedItem )
    {
        // The lookup uses the type's default equality; with duplicates the first match wins, and
        // an item not in the list clears the selection.
        if (items.Contains(NewSelectedItem))
            selectedIndex = items.IndexOf(NewSelectedItem);
        else
            selectedIndex = -1;
    }
    public void SetSelectedItemToRandom()
    {
        if (items.Count == 0)
            return;
        // An empty list leaves the current selection as it is.
        this.selectedIndex = Configuration.PermanentRandom.Next(0, items.Count);
    }
    public void SetSelectionToFirstItemIfCurrentlyNull()
    {
        if (selectedIndex == -1 && items.Count > 0)
            selectedIndex = 0;
    }
    public void ClearSelectedItem()
    {
        selectedIndex = -1;
    }
    public ItemType GetSelectedItem()
    {
        // An index past the end of the list returns default(ItemType), the same as no selection.
        if (selectedIndex == -1 || selectedIndex >= items.Count)
            return default(ItemType);
        return items[selectedIndex];
    }
    public bool HasSelectedItem()
    {
        return selectedIndex != -1;
    }
    public void SetHeightPerItem( int HeightPerItem )
    {
        heightPerItem = HeightPerItem;
    }

    public bool AutoSizesToItems
    {
        get
        {
            return autoSizesToItems;
        }

        set
        {
            autoSizesToItems = value;
        }
    }

    public void SetSelectionChangedDelegate(ZenmevelSingleSelectSelectionChangedDelegate<ItemType> NewSelectionChangedDelegate)
    {
        selectionChangedDelegate = NewSelectionChangedDelegate;
    }
    /// <summary>
    /// Reports the current item, or default(ItemType) when there is none; SetSelectedItem doesn't
    /// call this, so callers have to fire it themselves.
    /// </summary>
    public void FireSelectionChangedEvent()
    {
        if (selectionChangedDelegate != null)
        {
            if( selectedIndex >= 0 && selectedIndex < items.Count )
                selectionChangedDelegate(items[selectedIndex]);
            else
                selectionChangedDelegate(default(ItemType));
        }
    }

    public void SetItemDelegate(ZenmevelSingleSelectItemDelegate<ItemType> NewItemDelegate)
    {
        itemDelegate = NewItemDelegate;
    }
    public void SetItemMouseoverDelegate(ZenmevelSingleSelectItemMouseoverDelegate<ItemType> NewItemMouseoverDelegate)
    {
        itemMouseoverDelegate = NewItemMouseoverDelegate;
    }

    public override void Render(Rect ParentBounds, Vector2 EffectiveScrollPosition, Vector3 MousePositionFromTopLeft)
    {
        Rect bounds = GetBounds(ParentBounds);
        Rect absoluteBounds = GetAbsoluteBounds( ParentBounds );
        // The parent's scroll offset is subtracted so the bounds match where the button actually
        // appears on screen.
        lastAbsBounds = absoluteBounds;
        lastAbsBounds.x -= EffectiveScrollPosition.x;
        lastAbsBounds.y -= EffectiveScrollPosition.y;

        lastMousePositionFromTopLeft = MousePositionFromTopLeft;
        //first we draw the current selection
        object selectedContent = null;
        Texture2D selectedTexture = null;
        GameImage[] selectedStack = null;
        // With no selection the button shows the NoneSelected text; without a delegate it shows
        // the item's ToString.
        if (selectedIndex == -1)
            selectedContent = Language.NoneSelected;
        else if (itemDelegate == null)
        {
            selectedContent = items[selectedIndex].ToString();
        }
        else
        {
            selectedContent = itemDelegate(items[selectedIndex]);
            if (selectedContent is Texture2D asTexture)
                selectedTexture = asTexture;
            else if (selectedContent is GameImage[] asStack)
                selectedStack = asStack;
        }

        // The button draws no text itself; the content is drawn over it afterwards.
        bool wasClicked = false;
        if (OverrideGUIStyle == null)
            wasClicked = GUI.Button( bounds, string.Empty );
        else
            wasClicked = GUI.Button(bounds, string.Empty, OverrideGUIStyle);
        // A click toggles expansion: on the expanded dropdown it collapses, on any other dropdown
        // it makes this one expanded. Both paths reset ExpandedDropdownWindowID to -1 until
        // RenderPopupContent sets it.
        if( wasClicked ) {
            if( ZenmevelGUIManager.Instance.ExpandedDropdown == this ) {
                ZenmevelGUIManager.Instance.ExpandedDropdown = null;
                ZenmevelGUIManager.Instance.ExpandedDropdownWindowID = -1;
            } else {
                ZenmevelGUIManager.Instance.ExpandedDropdown = this;
                ZenmevelGUIManager.Instance.ExpandedDropdownWindowID = -1;
            }
        }

        if (selectedContent is string)
        {
            var textBounds = bounds;
            // The text is nudged up 2 pixels within the button.
            textBounds.y -= 2;
            ZenmevelGUIManager.Instance.DrawTextViaRenderer( textBounds, selectedContent.ToString(), FontType.LightNormal, true, true);
        }
        if (selectedTexture != null)
            GUI.DrawTexture(new Rect(bounds.xMin + 2, bounds.yMin + 2, selectedTexture.width, selectedTexture.height), selectedTexture, ScaleMode.ScaleToFit, true);
        else if( selectedStack != null ) {
            // Stack images are drawn left to right at native size starting 2 pixels in, and null
            // textures are skipped.
            float nextX = bounds.xMin + 2;
            foreach (GameImage stackItem in selectedStack)
            {
                if( stackItem.Texture == null )
                    continue;
                GUI.DrawTexture(new Rect(nextX, bounds.yMin + 2, stackItem.Texture.width, stackItem.Texture.height), stackItem.Texture, ScaleMode.ScaleToFit, true);
                nextX += stackItem.Texture.width;
            }
        }

        TryMouseoverEvent(ParentBounds, MousePositionFromTopLeft);

        if (itemMouseoverDelegate != null)
        {
            // The mouseover delegate gets the selected item while the pointer is over the button,
            // and is not called when nothing is selected.
            if (GetAbsoluteBounds(ParentBounds).Contains(MousePositionFromTopLeft) && selectedIndex != -1)
                itemMouseoverDelegate(items[selectedIndex]);
        }
    }

    public override Rect GetLastPopupContentBounds() {
        return popupBounds;
    }

    //this is what actually renders the popup content, if we need a popup
    public override void RenderPopupContent()
    {
        const int HEIGHT_THRESHOLD_BEFORE_SCROLL_BAR = 12;
        //calculate our bounds. 
        maxPossibleHeight = (heightPerItem * items.Count) + (IncludeClearingButtonInDropdown ? heightPerItem : 0);
        popupBounds = lastAbsBounds;
        popupBounds.height = maxPossibleHeight;
        // The extra 20 pixels make room for the vertical scrollbar.
        popupBounds.width += 20;//for the scrollbar
        int spaceBelow = Mathf.RoundToInt( GameDisplay.Instance.ActualHeight - lastAbsBounds.yMax );
        int spaceAbove = Mathf.RoundToInt( lastAbsBounds.y );
        // The list opens downward if it fits below or if there is at least as much room below as
        // above, and upward otherwise. With a 600 screen and the button from y 470 to 500,
        // spaceBelow is 100 and spaceAbove 470, so a 180 list opens upward.
        if (spaceBelow > popupBounds.height || spaceAbove <= spaceBelow) { 
            //draw it with the top aligned to the bottom of the button
            popupBounds.y = lastAbsBounds.yMax + 6;
            // A downward list that would run off the screen is cut to end 12 pixels above the
            // bottom edge and then scrolls.
            if (popupBounds.yMax > GameDisplay.Instance.ActualHeight)
                popupBounds.height = GameDisplay.Instance.ActualHeight - popupBounds.y - HEIGHT_THRESHOLD_BEFORE_SCROLL_BAR;
        }
        else { //draw it with the bottom aligned to the TOP of the button
            if( popupBounds.y - popupBounds.height < 0 )
                popupBounds.height = popupBounds.y - HEIGHT_THRESHOLD_BEFORE_SCROLL_BAR;
            // An upward list ends 6 pixels above the button: 470 - 180 - 6 = 284. A list taller
            // than the space above is first cut to the button's y minus 12, which puts its top 6
            // pixels from the screen top.
            popupBounds.y = lastAbsBounds.y - popupBounds.height - 6;
        }

        // No list is taller than the screen height minus 30.
        if( popupBounds.height > GameDisplay.Instance.ActualHeight - 30)
            popupBounds.height = GameDisplay.Instance.ActualHeight - 30;

        if (windowFunction == null)
            windowFunction = new GUI.WindowFunction(this.WindowFunctionCall);
        // The window box adds a 6-pixel margin on every side of the list; WindowFunctionCall draws
        // its scroll view at offset 6,6 to match.
        windowBoxBounds = new Rect(popupBounds.x - 6, popupBounds.y - 6, popupBounds.width + 12, popupBounds.height + 12);
        // Records this window's ID with the manager and queues the window box with
        // WindowFunctionCall as its draw callback.
        ZenmevelGUIManager.Instance.ExpandedDropdownWindowID = this.WindowID;
        ZenmevelGUIManager.Instance.QueuedUnityWindows.Add(new QueuedUnityWindow(ZenmevelGUIManager.Instance.ExpandedDropdownWindowID,
            windowBoxBounds, this.windowFunction, string.Empty ));
    }
    private void WindowFunctionCall( int WindowID )
    {
        //set up the scroll view
        scrollViewRect.width = popupBounds.width - 20; //for the scroller
        // The inner content is the full list height, but never less than the visible area.
        scrollViewRect.height = maxPossibleHeight; //this way we get the whole width

        if (scrollViewRect.height < popupBounds.height)
            scrollViewRect.height = popupBounds.height;

        Rect scrollViewPortalRect = new Rect(6, 6, popupBounds.width, popupBounds.height);
        scrollPosition = GUI.BeginScrollView(scrollViewPortalRect, scrollPosition, scrollViewRect, false, false);

        // The row width leaves out the 20 scrollbar pixels.
        scrollViewPortalRect.width -= 20;
        
        ZenmevelGUIManager manager = ZenmevelGUIManager.Instance;
        float nextY = 0;
        if (IncludeClearingButtonInDropdown)
        {
            // The optional clearing row comes first; clicking it clears the selection, reports
            // default(ItemType) and collapses the popup.
            Rect clearRect = new Rect(0, nextY, scrollViewPortalRect.width, heightPerItem );
            if (GUI.Button(clearRect, string.Empty, GUI.skin.customStyles[GameDisplay.STYLE_SINGLE_SELECT_DROPDOWN]))
            {
                ClearSelectedItem();
                if( selectionChangedDelegate != null )
                    selectionChangedDelegate(default(ItemType));
                ZenmevelGUIManager.Instance.ExpandedDropdown = null;
            }
            manager.DrawTextViaRenderer(clearRect, Language.Current.GetValue("ClearSelection"), FontType.LightNormal, true, true );
            nextY += clearRect.height;
        }
        foreach (ItemType thisItem in items)
        {
            object content;
            Texture2D contentTexture = null;
            GameImage[] contentStack = null;
            if (itemDelegate == null)
                content = thisItem.ToString();
            else
            {
                content = itemDelegate(thisItem);
                if (content is Texture2D asTexture)
                    contentTexture = asTexture;
                else if (content is GameImage[] asStack)
                    contentStack = asStack;
            }

            // Rows are stacked in scroll-view coordinates, heightPerItem apart.
            Rect itemEntry = new Rect( 0, nextY, scrollViewPortalRect.width, heightPerItem);
            
            //as this is in a popup, just make these switch the selection and then close the popup

            if (GUI.Button(itemEntry, string.Empty, GUI.skin.customStyles[GameDisplay.STYLE_SINGLE_SELECT_DROPDOWN]))
            {
                // Selection goes through an equality lookup, so with duplicate items the first
                // equal one is selected.
                SetSelectedItem(thisItem);
                if (selectionChangedDelegate != null)
                    selectionChangedDelegate(thisItem);
                ZenmevelGUIManager.Instance.ExpandedDropdown = null;
            }
            if (contentTexture != null)
                GUI.DrawTexture(new Rect(itemEntry.xMin + 2, itemEntry.yMin + 2, contentTexture.width, contentTexture.height), contentTexture, ScaleMode.ScaleToFit, true);
            else if (contentStack != null) {
                float nextX = itemEntry.xMin + 2;
                foreach (GameImage stackItem in contentStack)
                {
                    if (stackItem.Texture == null)
                        continue;
                    GUI.DrawTexture(new Rect(nextX, itemEntry.yMin + 2, stackItem.Texture.width, stackItem.Texture.height), stackItem.Texture, ScaleMode.ScaleToFit, true);
                    nextX += stackItem.Texture.width;
                }
            }
            if (content is string)
                manager.DrawTextViaRenderer(itemEntry, content.ToString(), FontType.LightNormal, true, true);
            
            //NOTE: this drops our bounds! we use them below 
            nextY += itemEntry.height;

            //for the mouseover, we need absolute bounds, and need to adjust for the current scroll pos
            itemEntry.x += this.windowBoxBounds.x;
            // Moves the row into screen space by adding the window box origin and subtracting the
            // vertical scroll, so it can be compared with the mouse position saved by Render.
            itemEntry.y += this.windowBoxBounds.y - scrollPosition.y;
            if (itemMouseoverDelegate != null && itemEntry.Contains(lastMousePositionFromTopLeft))
                itemMouseoverDelegate(thisItem);
        }

        GUI.EndScrollView();
    }
}

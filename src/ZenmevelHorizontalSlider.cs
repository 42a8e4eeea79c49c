/*
 * Provides a generic slider that picks one item from a list by index and shows the chosen item's
 * label in a strip to its right. Render converts the slider's float value into an index; when the
 * index changes, it updates the selection and passes the new item to the selection-changed
 * delegate. The label comes from the item delegate when one is set, otherwise from ToString.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ZenmevelHorizontalSlider<ItemType> : AbstractZenmevelControl
{
    private ZenmevelHorizontalSliderSelectionChangedDelegate<ItemType> selectionChangedDelegate;
    private ZenmevelHorizontalSliderItemDelegate<ItemType> itemDelegate;

    private List<ItemType> items = new List<ItemType>();
    /// <summary>
    /// -1 means no selection.
    /// </summary>
    private int selectedIndex = -1;
    /// <summary>
    /// Pixels taken from the right of the bounds for the value label; the slider gets the rest.
    /// </summary>
    private int sliderValueDisplayWidth = 30;
    

    public void SetItems( IEnumerable<ItemType> Items )
    {
        items.Clear();
        items.AddRange( Items );
    }

    public void SetSelectedItem( ItemType NewSelectedItem )
    {
        // IndexOf picks the first equal item, so when the list holds duplicates, selecting any of
        // them lands on the first.
        if (items.Contains(NewSelectedItem))
            selectedIndex = items.IndexOf(NewSelectedItem);
        else
            selectedIndex = -1;
    }

    public void SetSelectedItemToRandom()
    {
        // An empty list leaves the selection unchanged.
        if (items.Count == 0)
            return;
        selectedIndex = Configuration.PermanentRandom.Next(0, items.Count);
    }

    
    public ItemType GetSelectedItem()
    {
        // The upper-bound check covers a selectedIndex left over after SetItems replaced the list
        // with a shorter one, since SetItems does not reset it.
        if (selectedIndex == -1 || selectedIndex >= items.Count)
            return default(ItemType);
        return items[ selectedIndex ];
    }

    public bool HasSelection()
    {
        return selectedIndex != -1;
    }

    public void SetValueDisplayWidth( int NewValueDisplayWidth )
    {
        sliderValueDisplayWidth = NewValueDisplayWidth;
    }
    public void SetSelectionChangedDelegate(ZenmevelHorizontalSliderSelectionChangedDelegate<ItemType> NewSelectionChangedDelegate)
    {
        this.selectionChangedDelegate = NewSelectionChangedDelegate;
    }
    public void SetItemDelegate( ZenmevelHorizontalSliderItemDelegate<ItemType> NewItemDelegate )
    {
        this.itemDelegate = NewItemDelegate;
    }

    public override void Render( UnityEngine.Rect ParentBounds, UnityEngine.Vector2 EffectiveScrollPosition, UnityEngine.Vector3 MousePositionFromTopLeft)
    {
        
        if (items.Count == 0)
            return;

        UnityEngine.Rect rect = GetBounds(ParentBounds);
        UnityEngine.Rect sliderBounds = new UnityEngine.Rect(rect.xMin, rect.yMin, rect.width - sliderValueDisplayWidth, rect.height);
        // Shifted 6 px up and 2 px right of the slider, 2 px narrower than the reserved strip.
        UnityEngine.Rect valueBounds = new UnityEngine.Rect(sliderBounds.xMax + 2, sliderBounds.yMin - 6, sliderValueDisplayWidth - 2, sliderBounds.height);

        // The range runs 0..Count, so the far end yields Count, which is clamped to the last
        // index. Example: with 5 items, 5.0 becomes 4, and 2.7 later truncates to index 2.
        float newSelection = GUI.HorizontalSlider(sliderBounds, selectedIndex, 0, items.Count);
        if (newSelection >= items.Count && newSelection > 0)
            newSelection = items.Count - 1;

        string valueDisplay;
        // This label uses the index from before this frame's slider change, so a new selection's
        // label first appears on the next frame.
        if (selectedIndex == -1 || selectedIndex >= items.Count)
            valueDisplay = Language.NoneSelected;
        else if (this.itemDelegate == null)
            valueDisplay = items[selectedIndex].ToString();
        else
            valueDisplay = this.itemDelegate(items[selectedIndex]);

        ZenmevelGUIManager.Instance.DrawTextViaRenderer(valueBounds, valueDisplay, FontType.LightNormal, false, true);

        if ( (int)newSelection != selectedIndex &&
             newSelection >= 0 && newSelection < items.Count )
        {
            // The selection goes through SetSelectedItem, which looks the item up again by value,
            // so with duplicate items selectedIndex may differ from newSelection.
            SetSelectedItem( items[ (int)newSelection ] );
            if ( selectionChangedDelegate != null )
                selectionChangedDelegate( items[ selectedIndex ] );
        }
        TryMouseoverEvent(ParentBounds, MousePositionFromTopLeft);
    }
}

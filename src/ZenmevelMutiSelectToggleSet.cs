/*
 * Provides a vertical list of toggles that lets several items be selected at once. Items and
 * selectionStates are parallel lists that SetItems refills together. Selection methods match items
 * with Equals. Render draws one toggle per item, calls the mouseover delegate for the hovered row,
 * and fires the change delegate at most once per frame if any toggle flipped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ZenmevelMutiSelectToggleSet<ItemType> : AbstractZenmevelControl
{
    private ZenmevelMultiSelectionChangedDelegate<ItemType> selectionChangedDelegate;
    private ZenmevelItemToGUIContentDelegate<ItemType> itemToGUIContentDelegate;
    private ZenmevelItemMouseoverDelegate<ItemType> itemMouseoverDelegate;

    private List<ItemType> items = new List<ItemType>();
    private List<bool> selectionStates = new List<bool>();
    /// <summary>
    /// Used as each row's height and vertical step in Render; it stays -1 until SetHeightPerItem is
    /// called.
    /// </summary>
    int heightPerItem = -1;
    

    public void SetItems( IEnumerable<ItemType> Items )
    {
        items.Clear();
        selectionStates.Clear();

        // Each item gets a matching false entry, so both lists keep equal length and selections
        // are cleared.
        foreach (ItemType item in Items)
        {
            items.Add(item);
            selectionStates.Add(false);
        }
    }

    public void AddSelectedItem( ItemType NewSelectedItem )
    {
        for ( int i = 0; i < items.Count; i++ )
        {
            // Every item equal to the argument is marked, not just the first.
            if ( items[ i ].Equals( NewSelectedItem ) )
                selectionStates[ i ] = true;
        }
    }

    public void AddSelectedItems( IEnumerable<ItemType> NewSelectedItem )
    {
        foreach ( ItemType item in NewSelectedItem )
            AddSelectedItem( item );
        
    }

    public void RemoveSelectedItem( ItemType NewSelectedItem )
    {
        for ( int i = 0; i < items.Count; i++ )
        {
            if ( items[ i ].Equals( NewSelectedItem ) )
                selectionStates[ i ] = false;
        }
    }

    public void ClearSelection()
    {
        for (int i = 0; i < items.Count; i++)
        {
            selectionStates[i] = false;
        }
    }
    
    public void RandomizeSelection()
    {
        for (int i = 0; i < items.Count; i++)
        {
            selectionStates[i] = Configuration.PermanentRandom.NextBool();
            
        }
    }

    /// <summary>
    /// This is a lazy iterator, so it reflects selectionStates at the moment it is enumerated, not
    /// when it was returned.
    /// </summary>
    public IEnumerable<ItemType> GetSelectedItems()
    {
        for ( int i = 0; i < items.Count; i++ )
        {
            if (selectionStates[ i ])
                yield return items[ i ];
        }
    }

    public int SelectedItemCount
    {
        get
        {
            int count = 0;
            for ( int i = 0; i < items.Count; i++ )
            {
                if (selectionStates[ i ])
                    count++;
            }
            return count;
        }
    }

    public void SetHeightPerItem( int HeightPerItem )
    {
        this.heightPerItem = HeightPerItem;
    }
    public void SetSelectionChangedDelegate( ZenmevelMultiSelectionChangedDelegate<ItemType> NewSelectionChangedDelegate )
    {
        this.selectionChangedDelegate = NewSelectionChangedDelegate;
    }
    public void SetItemToGUIContentDelegate( ZenmevelItemToGUIContentDelegate<ItemType> NewItemToGUIContentDelegate )
    {
        this.itemToGUIContentDelegate = NewItemToGUIContentDelegate;
    }
    public void SetItemMouseoverDelegate( ZenmevelItemMouseoverDelegate<ItemType> NewItemMouseoverDelegate)
    {
        this.itemMouseoverDelegate = NewItemMouseoverDelegate;
    }

    public override void Render( UnityEngine.Rect ParentBounds, UnityEngine.Vector2 EffectiveScrollPosition, UnityEngine.Vector3 MousePositionFromTopLeft)
    {
        
        UnityEngine.Rect rect = GetBounds(ParentBounds);
        UnityEngine.Rect parentAbsoluteBounds = GetAbsoluteBounds(ParentBounds);
        float width = rect.width;
        float x = rect.x;
        float y = rect.y;
        UnityEngine.GUIContent itemContent;
        bool anyAreDifferent = false;
        for ( int i = 0; i < items.Count; i++ )
        {
            ItemType item = items[ i ];
            itemContent = null;
            if (itemToGUIContentDelegate == null)
                itemContent = ZenmevelGUIManager.Instance.GetNextFreeGUIContent(item.ToString());
            else
                itemContent = itemToGUIContentDelegate( item );
            UnityEngine.Rect individualRect = new UnityEngine.Rect( x, y, width, this.heightPerItem );
            bool oldVal = selectionStates[ i ];
            selectionStates[ i ] = GUI.Toggle( individualRect, oldVal, itemContent );
            anyAreDifferent = anyAreDifferent || selectionStates[ i ] != oldVal;
            y += individualRect.height;

            // Release runs whether the content came from the pool or from
            // itemToGUIContentDelegate.
            if ( itemContent != null )
                ZenmevelGUIManager.Instance.ReleaseGUIContent( itemContent );

            // Converts the row to absolute coordinates so it can be compared with the mouse
            // position, which is measured from the top left.
            individualRect.x += parentAbsoluteBounds.x;
            individualRect.y += parentAbsoluteBounds.y;
            if (itemMouseoverDelegate != null && individualRect.Contains(MousePositionFromTopLeft))
                itemMouseoverDelegate( item );
        }
        // One callback per frame covers every toggle changed that frame; it gets the lazy
        // selected-item sequence.
        if (anyAreDifferent && this.selectionChangedDelegate != null)
            selectionChangedDelegate( this.GetSelectedItems() );
    }
}

/*
 * A single-line IMGUI text or password field that keeps its own content between frames and filters
 * every edit by ValidationType. Render draws the field, applies any pending focus request and then
 * accepts, normalises or rejects the new text; GetText reads it back.
 */
using System;
using UnityEngine;

public class ZenmevelTextbox : AbstractZenmevelControl
{
    //note: we don't support multiline textboxes right now, because holy crap what a lot of work to do them right

    private string content = string.Empty;
    public int MaxTextLength = 0;
    public bool IsPasswordField = false;
    private ZenmevelTextboxValidationType validationType = ZenmevelTextboxValidationType.NONE;
    private ZenmevelIntegerForTextboxDelegate minimumValueDelegate;
    private ZenmevelIntegerForTextboxDelegate maximumValueDelegate;

    private string InternalUnityName = string.Empty;
    /// <summary>
    /// A static counter shared by all textboxes gives each one a unique control name, so
    /// GUI.FocusControl can target it.
    /// </summary>
    private static int NextTextboxInternalNameSuffix = 1;

    /// <summary>
    /// SetFocus only records the request; Render then calls GUI.FocusControl during the next GUI
    /// pass.
    /// </summary>
    private bool ShouldSetFocusOnNextRender = false;

    public ZenmevelTextbox()
    {
        InternalUnityName = "InternalName_" + NextTextboxInternalNameSuffix++;
    }
    public void SetText( string NewText )
    {
        content = NewText;
    }
    public string GetText()
    {
        // In integer mode the text is parsed again, so an empty box or a lone "-" reads as "0".
        if (ValidationType == ZenmevelTextboxValidationType.INTEGER)
        {
            int toReturn;
            if (Int32.TryParse(this.content, out toReturn))
                return toReturn.ToString();
            return "0";
        }
        
        return content;
    }
    

    public ZenmevelTextboxValidationType ValidationType
    {
        get
        {
            return validationType;
        }

        set
        {
            validationType = value;
        }
    }

    public ZenmevelIntegerForTextboxDelegate MinimumValueDelegate
    {
        get
        {
            return minimumValueDelegate;
        }

        set
        {
            minimumValueDelegate = value;
        }
    }

    public ZenmevelIntegerForTextboxDelegate MaximumValueDelegate
    {
        get
        {
            return maximumValueDelegate;
        }

        set
        {
            maximumValueDelegate = value;
        }
    }

    public void SetFocus()
    {
        this.ShouldSetFocusOnNextRender = true;
    }

    public override void Render(Rect ParentBounds, Vector2 EffectiveScrollPosition, Vector3 MousePositionFromTopLeft)
    {
        Rect totalBounds = GetBounds(ParentBounds);

        //set the name
        if( InternalUnityName != string.Empty )
            GUI.SetNextControlName( InternalUnityName );

        string newContent;
        if (IsPasswordField)
            newContent = GUI.PasswordField(totalBounds, this.content, '*');
        else
            newContent = GUI.TextField(totalBounds, this.content);
        
        if( this.ShouldSetFocusOnNextRender )
        {
            GUI.FocusControl( InternalUnityName );
            this.ShouldSetFocusOnNextRender = false;
        }

        switch (this.ValidationType)
        {
            case ZenmevelTextboxValidationType.NONE:
                //length cap
                if (MaxTextLength <= 0 || newContent.Length <= MaxTextLength)
                    content = newContent;
                break;
            case ZenmevelTextboxValidationType.INTEGER:
                // An empty box or a bare minus sign is let through so the user can clear the field
                // or start a negative number, even though neither parses.
                if (newContent == string.Empty)
                    this.content = string.Empty; //delete only
                else if (newContent == "-")
                    this.content = "-"; //just negative sign

                int parsed;
                // Text that parses is rewritten in canonical form, so "007" becomes "7"; text that
                // doesn't parse, such as "12a", leaves the previous content.
                if (Int32.TryParse(newContent, out parsed))
                {
                    // A parsed value outside the bounds given by the delegates is rejected and the
                    // previous content stays; each delegate is passed this textbox.
                    if (MinimumValueDelegate != null && parsed < MinimumValueDelegate(this))
                        break; //don't do anything
                    if (MaximumValueDelegate != null && parsed > MaximumValueDelegate(this))
                        break; //don't do anything
                    this.content = parsed.ToString();
                }
                break;
            default:
                break;
        }
        
        TryMouseoverEvent(ParentBounds, MousePositionFromTopLeft);
    }
}

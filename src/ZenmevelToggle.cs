/*
 * An IMGUI checkbox with an optional text label, whose change handler can veto a click.
 */
using UnityEngine;

public class ZenmevelToggle : AbstractZenmevelControl
{
    private bool isOn = false;

    private ZenmevelToggleChangedDelegate changedDelegate = null;
    private string labelText = string.Empty;
    //methods
    public ZenmevelToggle()
    {
    }
    public void SetIsOn(bool NewValue)
    {
        isOn = NewValue;
    }
    public bool GetIsOn()
    {
        return isOn;
    }

    public void SetLabelText(string NewLabelText)
    {
        labelText = NewLabelText;
    }
    

    public void SetChangedDelegate(ZenmevelToggleChangedDelegate NewChangedDelegate)
    {
        changedDelegate = NewChangedDelegate;
    }

    public override void Render(Rect ParentBounds, Vector2 EffectiveScrollPosition, Vector3 MousePositionFromTopLeft)
    {
        Rect totalBounds = GetBounds(ParentBounds);

        // GUI.Toggle returns the clicked state, so a difference from isOn means the user clicked
        // this frame.
        if (this.isOn != GUI.Toggle(totalBounds, this.isOn, string.Empty))
        {
            this.isOn = !this.isOn;
            if (changedDelegate != null)
            {
                // If the delegate returns false, the flip is undone and the box keeps its old
                // state.
                if (!changedDelegate(this.isOn))
                    this.isOn = !this.isOn;
            }
        }

        if (labelText != null && labelText != string.Empty)
        {
            // The label starts 20 pixels right of the box and 3 pixels lower.
            ZenmevelGUIManager.Instance.DrawTextViaRenderer(
                new Rect(totalBounds.x + 20, totalBounds.y + 3, totalBounds.width - 20, totalBounds.height),
                labelText, FontType.LightNormal, false, false);
        }

        TryMouseoverEvent(ParentBounds, MousePositionFromTopLeft);
    }
}

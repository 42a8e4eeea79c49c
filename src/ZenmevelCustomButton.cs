/*
 * Draws a button in a custom skin style with an empty built-in label, then lays an optional
 * texture and the text over it. It calls the click delegate when the button is pressed and finally
 * checks for mouseover. IsMouseDown tracks whether the button is held, and is reset differently
 * for repeat and normal buttons.
 */
using UnityEngine;

public class ZenmevelCustomButton : AbstractZenmevelControl
{
    private string text;
    public FontType FontType;
    public bool IsRepeatButton;


    public bool IsMouseDown;
    public bool IsImageCentered;
    public bool IncludeTextCorners;
    public GameImage Image;
    public int ImageDrawingOffsetX;
    public int ImageDrawingOffsetY;
    
    private ZenmevelButtonClickDelegate clickDelegate;

    public void SetText(string NewText)
    {
        this.text = NewText;
    }
    public string GetText()
    {
        return this.text;
    }

    public void SetClickDelegate(ZenmevelButtonClickDelegate NewClickDelegate)
    {
        this.clickDelegate = NewClickDelegate;
    }
    public override void Render(Rect ParentBounds, Vector2 EffectiveScrollPosition, Vector3 MousePositionFromTopLeft)
    {
        Rect ZenmevelRectangle = this.GetBounds(ParentBounds);
        //NB: EffectiveScrollPosition does NOT come into effect here due to Zenmevel.Rect already containing scroll position
        if (this.IsRepeatButton)
        {
            // RepeatButton returns true on each frame the button is held, so the delegate fires
            // repeatedly. IsMouseDown is cleared again when the event has been consumed, and
            // otherwise on a Repaint that does not report a press.
            bool OnClicked = GUI.RepeatButton(ZenmevelRectangle, string.Empty, GUI.skin.customStyles[GameDisplay.STYLE_CUSTOM_BUTTON]);
            if (OnClicked)
            {
                IsMouseDown = true;
                if (this.clickDelegate != null)
                    this.clickDelegate();
                if (Event.current.type == EventType.Used)
                    IsMouseDown = false;
            }
            else if (Event.current.type == EventType.Repaint)
            {
                IsMouseDown = false;
            }
        }
        else
        {
            // Only a completed click sets IsMouseDown; a later MouseUp event that is not a click
            // clears it.
            bool OnClicked = GUI.Button(ZenmevelRectangle, string.Empty, GUI.skin.customStyles[GameDisplay.STYLE_CUSTOM_BUTTON]);
            if (OnClicked)
            {
                IsMouseDown = true;
                if (this.clickDelegate != null)
                    this.clickDelegate();
            }
            else if (Event.current.type == EventType.MouseUp)
            {
                IsMouseDown = false;
            }
        }
        

        if (this.Image != null && this.Image.Texture != null)
        {
            float ImageStartLeft = 0f;
            float ImageStartTop = 0f;
            if (this.IsImageCentered)
            {
                // Centering uses childBounds, and the offsets are added afterwards. Example: a
                // 120-wide child and a 32-wide texture give a left of 44, plus
                // ImageDrawingOffsetX.
                ImageStartLeft = (this.childBounds.width - this.Image.Texture.width) / 2;
                ImageStartTop = (this.childBounds.height - this.Image.Texture.height) / 2;
            }
            ImageStartLeft += this.ImageDrawingOffsetX;
            ImageStartTop += this.ImageDrawingOffsetY;
            GUI.DrawTexture(
                new Rect(ZenmevelRectangle.x + ImageStartLeft, ZenmevelRectangle.y + ImageStartTop,
                    this.Image.Texture.width, this.Image.Texture.height), this.Image.Texture,
                                                                ScaleMode.ScaleAndCrop,
                                                                true);
        }

        Rect DrawingRect = ZenmevelRectangle;
        // Text is moved up 2 units, and IncludeTextCorners is passed through to the renderer.
        DrawingRect.y -= 2f;
        ZenmevelGUIManager.Instance.DrawTextViaRenderer(DrawingRect,
                                                this.text,
                                                this.FontType,
                                                true,
                                                true,
                                                 IncludeTextCorners);

        this.TryMouseoverEvent(ParentBounds, MousePositionFromTopLeft);
    }
}
